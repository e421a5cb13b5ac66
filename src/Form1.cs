/*
 * Lets the user pick an entry from a firmware list downloaded when the form is shown, find the USB
 * HID device whose path contains that entry's vendor and product IDs, and then either flash
 * firmware fetched from the web or edit a per-ID speed table before flashing. Every device reply
 * arrives through usbHID.DataReceived and is routed by TypeOfData to one handler. Each handler
 * sends the next 64-byte report, so a transfer advances one request per reply. FirmwareBin,
 * CacheOfConfigTable, position_of_file, state and version are shared by these handlers. TypeOfData
 * must be set before a request is sent, because routing reads it only when the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Globalization;

namespace USBHIDControl
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Maximum number of 8-byte records in the config table. 100 records make 800 bytes, which
        /// is the span ReadTableData covers and the length readfirmware copies.
        /// </summary>
        const int MAXLENNUM = 100;
        /// <summary>
        /// Set to 1 by img_Title_Click. In state 0, a check reply then shows the lens ID instead of
        /// the firmware version.
        /// </summary>
        int isImage = 0;
        int isSpy = 0;
        USBHID usbHID = null;
        Form_Config form_config = new Form_Config();
        /// <summary>
        /// Values for TypeOfData that select which handler usbHID_DataReceived calls for each
        /// reply.
        /// </summary>
        static readonly int isNone = 0;
        static readonly int isUpdate = 1;
        static readonly int isConfig = 2;
        static readonly int isReadTable = 3;
        static readonly int isReadFirmware = 4;

        /// <summary>
        /// Header copied to the front of every read-from-adapter request. The 4-byte address
        /// follows it at offset 6.
        /// </summary>
        byte[] spy_tab = { 0x95, 0x27, 0x68, 0x18, 0x03, 0x03 };
        /// <summary>
        /// Start request. Bytes 6..8 are overwritten with the version before sending in
        /// btn_send_Click and BinReadCallback. Entries 4 and 5 are also compared with a reply to
        /// recognise the start acknowledgement.
        /// </summary>
        byte[] start_tab = { 0x95, 0x27, 0x68, 0x18, 0x01, 0x01, 0x02,0x00,0x02};
        /// <summary>
        /// Check request. A reply whose bytes 4 and 5 match entries 4 and 5 carries the version in
        /// bytes 6..8 and the lens ID in bytes 16..17.
        /// </summary>
        byte[] check_tab = { 0x95, 0x27, 0x68, 0x18, 0x02 , 0x02 };
        byte[] version = new byte[3];
        /// <summary>
        /// 0 while waiting for the start acknowledgement or a check reply; 1 while firmware chunks
        /// are being streamed.
        /// </summary>
        int state = 0;
        /// <summary>
        /// Offset in FirmwareBin of the next chunk StartWriteApp sends.
        /// </summary>
        int position_of_file = 0;

        const int MODE = 1;
        /// <summary>
        /// TABLEBASEADDRESS minus BASE_ADDR_OF_FIRMWARE is 0x1000 (4096). That is where the table
        /// is copied into FirmwareBin before writing.
        /// </summary>
        const int TABLEBASEADDRESS = 0x8006000;
        /// <summary>
        /// Next device address ReadTableData will request. It is advanced by 64 per request.
        /// </summary>
        int TableAddress;
        ListBoxEX FirmwareList = new ListBoxEX();
        byte[] FirmwareBin;
        /// <summary>
        /// Layout: a 4-byte tag, then 8-byte records, each an int ID followed by speed bytes at +4
        /// and +5. The 1000 bytes hold the 804 used bytes plus room for whole replies.
        /// </summary>
        byte[] CacheOfConfigTable = new byte[1000];
        /// <summary>
        /// Write offset for appended table replies. btn_cfg_Click resets it to 0.
        /// </summary>
        int IndexOfCache = 0;
        int TypeOfData = isNone;
        JUSTItem CurrentItem;
        const int TZC01 = 1;
        const int TCX01 = 2;
        int AdapterType;
        const int MAX_FIRMWARE_SIZE = 0xF000;
        /// <summary>
        /// Next device address ReadFirmwareFromAdapter will request. It is advanced by 64 per
        /// request.
        /// </summary>
        int FirmwareAddress;
        const int BASE_ADDR_OF_FIRMWARE = 0x8005000;
        /// <summary>
        /// Write offset in FirmwareBin for replies read back from the adapter.
        /// </summary>
        int IndexOfFirmware;
        string ListFileName;

        /// <summary>
        /// Reads the first 4 bytes as a UInt32 (little-endian on little-endian machines) and
        /// compares them with the tag. Any other value means the data read back is not treated as a
        /// table.
        /// </summary>
        bool isCacheOk()
        {
            UInt32 Tag;
            Tag = BitConverter.ToUInt32(CacheOfConfigTable, 0);
            if (Tag == 0xA55A9527) 
                return true;
            else  
                return false;

        }

        /// <summary>
        /// Record offset is 4 + 8*index. For example, index 2 reads the ID from bytes 20..23 and
        /// the speeds from bytes 24 and 25.
        /// </summary>
        JUSTItem GetItemFromCacheOfConfig(int index)
        {
            index *= 8;
            index += 4;
            JUSTItem Configitem;
            Configitem.ID = BitConverter.ToInt32(CacheOfConfigTable, index);
            Configitem.SpeedAtMinZoom = CacheOfConfigTable[index + 4];
            Configitem.SpeedAtMaxZoom = CacheOfConfigTable[index + 5];
            return Configitem;
        }

        /// <summary>
        /// Scans at most MAXLENNUM records. It returns the matching record, or the first record
        /// with ID 0. If neither is found, it returns record 99. Callers treat an ID of 0 as not
        /// found.
        /// </summary>
        JUSTItem GetItemOfConfigTable(int id)
        {
            JUSTItem Configitem = new JUSTItem();
            Configitem.ID = 0;
            Configitem.SpeedAtMinZoom = 0;
            Configitem.SpeedAtMaxZoom = 0;
            for(int i = 0;i < MAXLENNUM;i ++)
            {
                Configitem = GetItemFromCacheOfConfig(i);
               
                // An ID of 0 marks the first free slot. Records after it are not examined.
                if (Configitem.ID == 0)
                     break;
                if (Configitem.ID == id)
                    break;
            }
            return Configitem;
        }
        string SelectDoubleLanguage(string cn, string en)
        {
            // Substring needs a culture name of at least three characters. For example, zh-CN
            // picks the Chinese text and en-US the English.
            if (Thread.CurrentThread.CurrentCulture.Name.Substring(0, 3) == "zh-") return cn; else return en;
        }

        public Form1()
        {
            InitializeComponent();
            // Turns off the WinForms cross-thread check. This lets the readfirmware and display
            // threads, and the web callbacks, write to controls directly.
            CheckForIllegalCrossThreadCalls = false;
            usbHID = new USBHID();
            FirmwareList.Width = tb_information.Width;
            // Fills the gap between the title image and the info box. With the designer values:
            // height = 514 - 4 - 186 - 5 = 319 and top = 4 + 186 + 2 = 192.
            FirmwareList.Height = tb_information.Top - img_Title.Top - img_Title.Height - 5;
            FirmwareList.Left = tb_information.Left;
            FirmwareList.Top = img_Title.Top + img_Title.Height + 2;
            FirmwareList.BorderStyle = BorderStyle.None;
            FirmwareList.ListBoxEX_Clicked += new EventHandler(On_ListBoxEX_Click);

            // Nothing is selected at first. btn_send and img_Title stay disabled until
            // On_ListBoxEX_Click runs.
            FirmwareList.SelectedIndex = -1;
            Controls.Add(FirmwareList);
            
        }

        /// <summary>
        /// Returns the first device path that contains both IDs anywhere in it as uppercase hex, or
        /// an empty string if none does.
        /// </summary>
        public string Find_HID(int vid, int pid)
        {
            // No zero padding is added, so for example 0x0483 becomes "483".
            String vidStr = String.Format("{0:X}", vid);
            String pidStr = String.Format("{0:X}", pid);

            foreach(string s in usbHID.GetDeviceList())
            {
                if (s.Contains(vidStr) && s.Contains(pidStr))
                    return s;
            }
            return "";
        }

        /// <summary>
        /// Re-invokes itself on the UI thread when called from another thread, then replaces the
        /// info text.
        /// </summary>
        private void usbHID_DeviceRemoved(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Pass same function to Invoke
                this.Invoke(new EventHandler(usbHID_DeviceRemoved), new object[] { sender, e });
            }
            else
            {
                   tb_information.Text = SelectDoubleLanguage("设备未连接", "Device not connected");
            }
        }

        /// <summary>
        /// Sends the next 64 bytes of FirmwareBin and advances position_of_file. Past the end of
        /// the array, Skip and Take return a shorter or empty array.
        /// </summary>
        private void StartWriteApp()
        {
            byte[] readdata;
            readdata = FirmwareBin.Skip(position_of_file).Take(64).ToArray();   //光标移动64个字节
            position_of_file += 64;
            usbHID.WriteUSBHID(readdata);   //写入数据
        }

        /// <summary>
        /// Runs when a list entry is clicked. It shows that entry's notes, parses its version into
        /// version, and sets AdapterType and the config button from the entry title and major
        /// version.
        /// </summary>
        private void On_ListBoxEX_Click(object sender, EventArgs e)
        {
            btn_send.Enabled = true;
            img_Title.Enabled = true;
            string url = (FirmwareList.Items[FirmwareList.SelectedIndex] as ListBoxItemEx).NotesURL;
            // This request is synchronous on the UI thread, so the form waits for the notes
            // download to finish.
            WebRequest req = WebRequest.Create(url);
            HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
            Stream stream = rsp.GetResponseStream();
            byte[] buf = new byte[10000];
            int read = 0, n;
            // Reads until the stream ends or 10000 bytes are read. Anything longer is not shown.
            while (read < buf.Length && (n = stream.Read(buf, read, buf.Length - read)) > 0)
                read += n;
            rsp.Close();
            tb_information.Text = "\r\n " + Encoding.Default.GetString(buf, 0, read);
            url = (FirmwareList.Items[FirmwareList.SelectedIndex] as ListBoxItemEx).Body;
            // Body must contain "VER " with no colon before it. For example, "x VER 2.1.0" becomes
            // "x :2.1.0", parts[1] is "2.1.0", and version becomes 2,1,0. Each part must fit in a
            // byte.
            string[] parts = url.Replace("VER ", ":").Split(':');
            string[] partsver = parts[1].Split('.');
            version[0] = Convert.ToByte(partsver[0]);
            version[1] = Convert.ToByte(partsver[1]);
            version[2] = Convert.ToByte(partsver[2]);
            // The config button is enabled only for one of the two recognised titles, when its
            // major version is at least 2 (TZC01) or at least 4 (TCX01).
            if ((FirmwareList.Items[FirmwareList.SelectedIndex] as ListBoxItemEx).Title == "VELRELIN TZC-01" && version[0] >= 2)
            {
                AdapterType = TZC01;
                btn_cfg.Enabled = true;
            }
            else if ((FirmwareList.Items[FirmwareList.SelectedIndex] as ListBoxItemEx).Title == "VELRELIN TCX-01" && version[0] >= 4)
            {
                AdapterType = TCX01;
                btn_cfg.Enabled = true;
            }
            else
            {
                AdapterType = 0;
                btn_cfg.Enabled = false;
            }
        }

        /// <summary>
        /// Handles replies while TypeOfData is isReadTable. Each reply is appended to
        /// CacheOfConfigTable and the next table chunk is requested. After the last chunk it finds
        /// the selected ID, shows the config dialog and, on OK, starts reading the adapter's
        /// firmware.
        /// </summary>
        private void usbHID_DataReceived4ReadTable(object sender, EventArgs e)
        {
            report rpt = (report)e;
            if (this.InvokeRequired)
            {
                // Pass same function to Invoke
                this.Invoke(new EventHandler(usbHID_DataReceived4ReadTable), new object[] { sender, e });
            }
            else
            {
                byte[] a = ((byte[])rpt.reportBuff.Clone());

                // The whole reply is appended at IndexOfCache, so the cache holds the replies back
                // to back in request order.
                a.CopyTo(CacheOfConfigTable, IndexOfCache);
                IndexOfCache += a.Count();

                // Returns false once TableAddress is past the table end. Only then is the cache
                // complete and processed.
                if (ReadTableData(TableAddress) == false)
                 {
                    if (isCacheOk() == false)
                    {
                        MessageBox.Show("You adapter ring don't support this operation, please upgrade to newer version and try again");
                        return;
                    }
                    TypeOfData = isNone;
                    CurrentItem = GetItemOfConfigTable(form_config.ID);
                    // For an ID not yet in the table, the dialog's current speeds seed
                    // CurrentItem. Otherwise the stored speeds are loaded into the dialog.
                    if (CurrentItem.ID == 0)
                    {
                        CurrentItem.ID = form_config.ID;
                        CurrentItem.SpeedAtMinZoom = form_config.Speed_at_min;
                        CurrentItem.SpeedAtMaxZoom = form_config.Speed_at_max;
                    }
                    else
                    {
                        form_config.Speed_at_min = CurrentItem.SpeedAtMinZoom;
                        form_config.Speed_at_max = CurrentItem.SpeedAtMaxZoom;
                    }
                    form_config.ShowDialog();
                    if (form_config.DialogResult == DialogResult.OK)
                    {
                        btn_cfg.Enabled = false;
                        btn_send.Enabled = false;
                        CurrentItem.ID = form_config.ID;
                        CurrentItem.SpeedAtMinZoom = form_config.Speed_at_min;
                        CurrentItem.SpeedAtMaxZoom = form_config.Speed_at_max;
                        // 0xF000 + 1000 = 62440 bytes, enough for the 961 read-back replies if
                        // each is 64 bytes or less.
                        FirmwareBin = new byte[MAX_FIRMWARE_SIZE + 1000];
                        ReadFirmwareFromAdapter(BASE_ADDR_OF_FIRMWARE);
                        tb_information.Text += "\r\n" + SelectDoubleLanguage(" 正在读取接环数据", "Reading adaper data");
                        pro_Bar1.Minimum = 0;
                        pro_Bar1.Maximum = FirmwareBin.Length;
                        pro_Bar1.Value = 0;
                    }
                    else
                    {
                        btn_send.Enabled = true;
                        btn_cfg.Enabled = true;
                    }
                }


            }
        }

        /// <summary>
        /// Updates the speeds of the record whose ID matches, or else writes the item into the
        /// first record with ID 0. If all MAXLENNUM records are used and none matches, nothing is
        /// written.
        /// </summary>
        void PutItemToConfigCache(JUSTItem Item)
        {
            JUSTItem Configitem ;
            int i;
            for (i = 0; i < MAXLENNUM; i++)
            {
                Configitem = GetItemFromCacheOfConfig(i);

                if (Configitem.ID == Item.ID)
                {
                    // i*8 + 8 equals 4 + i*8 + 4, the first speed byte of record i after the
                    // 4-byte tag.
                    CacheOfConfigTable[i * 8 + 8] = (byte)Item.SpeedAtMinZoom;
                    CacheOfConfigTable[i * 8 + 9] = (byte)Item.SpeedAtMaxZoom;
                    
                    break;
                }
                if (Configitem.ID == 0)
                {
                    BitConverter.GetBytes(Item.ID).CopyTo(CacheOfConfigTable, i * 8 + 4);
                    CacheOfConfigTable[i * 8 + 8] = (byte)Item.SpeedAtMinZoom;
                    CacheOfConfigTable[i * 8 + 9] = (byte)Item.SpeedAtMaxZoom;

                    break;
                }

            }
        }

        /// <summary>
        /// Handles the reply to the check request sent by btn_cfg_Click. It fills the dialog from
        /// the reply parameters, picks the list file for the adapter type, and on OK saves the list
        /// and starts flashing on a worker thread.
        /// </summary>
        private void usbHID_DataReceived4Config(object sender, EventArgs e)
        {
            report rpt = (report)e;
            if (this.InvokeRequired)
            {
                // Pass same function to Invoke
                this.Invoke(new EventHandler(usbHID_DataReceived4Config), new object[] { sender, e });
            }
            else
            {
                byte[] a = ((byte[])rpt.reportBuff.Clone());
                // Parameters start at reply byte 10: an int ID at 0, then 16-bit min and max focal
                // lengths at 4 and 6.
                byte[] parameter = a.Skip(10).ToArray();
                form_config.LenName = "no name";
                form_config.ID = BitConverter.ToInt32(parameter, 0);
                form_config.Min_focal_length = BitConverter.ToInt16(parameter, 4);
                form_config.Max_focal_length = BitConverter.ToInt16(parameter, 6);
                switch(AdapterType)
                {
                    case TCX01:
                        form_config.UpdateUI4TCX01();
                        ListFileName = "lenlist-tcx01.idl";
                        break;
                    case TZC01:
                        form_config.UpdateUI4TZC01();
                        ListFileName = "lenlist-tzc01.idl";
                        break;
                    default:
                        ListFileName = "lenlist.idl";
                        break;
                }
                form_config.SetFileName(ListFileName);
                form_config.GetListFromFile();
                form_config.ShowDialog();
                if (form_config.DialogResult == DialogResult.OK)
                {
                    form_config.SaveList2File();
                    tb_information.Text += "\r\n" + SelectDoubleLanguage(" 正在下载固件", "Downloading firmware");
                    // ReadFirmwareFromWEB blocks, so running readfirmware on its own thread keeps
                    // the UI thread free while it downloads.
                    Thread thread = new Thread(readfirmware);
                    thread.Start();
                }

            }
        }

        /// <summary>
        /// Runs on a worker thread. It downloads the firmware, loads the speed list from the file
        /// into the cache, places the table in the image, and sends the start request.
        /// </summary>
        private void readfirmware(  )
        {
            pro_Bar1.Maximum = ReadFirmwareFromWEB();
            ReadFile2Cache(ListFileName);
            // The file-loaded cache has records from offset 0 with no tag. Copying to 0x1000 + 4 =
            // 4100 therefore puts them after the tag slot, and 800 bytes is 100 records.
            Array.Copy(CacheOfConfigTable, 0, FirmwareBin, TABLEBASEADDRESS - BASE_ADDR_OF_FIRMWARE + 4, 800);
            tb_information.Text += "\r\n" + SelectDoubleLanguage(" 下载固件完成", "Download firmware completed");//加载完成
            // This path does not put version into start_tab bytes 6..8, so the request goes out
            // with whatever those bytes last held.
            WriteDataToAdapter(BASE_ADDR_OF_FIRMWARE);

        }
        /// <summary>
        /// Parses the list file into 8-byte records starting at cache offset 0. Only IOException is
        /// caught, in which case the cache is left as it was. Parse errors propagate to the caller.
        /// </summary>
        private void ReadFile2Cache(string filename)
        {
            try
            {
                using (FileStream FileObj = new FileStream(filename, FileMode.Open))
                {
                Byte[] Bytes = new Byte[FileObj.Length];
                FileObj.Read(Bytes, 0, Bytes.Length);
                char[] delimiter = ("\r").ToCharArray();

                // convert byte array to string
                string str = Encoding.Default.GetString(Bytes, 0, Bytes.Length);
                string[] slist;
                // Records are split on '\r' only. Each record is six fields: field 1 is the hex
                // ID, and fields 4 and 5 are the two speeds.
                slist = str.Split(delimiter, StringSplitOptions.None);
                int i = 0, len;
                switch (AdapterType)
                {
                    case TZC01:
                        // The loop condition requires all six fields of a record to exist, so a
                        // trailing partial record is skipped.
                        for (len = 0; len + 5 < slist.Length;len += 6)
                        {
                            int id = Convert.ToInt32(slist[1 + len],16);
                            Array.Copy(BitConverter.GetBytes(id), 0, CacheOfConfigTable, i, 4);

                            byte bparam = Convert.ToByte(slist[4 + len]);
                            // Copies only the low byte of the Int16. On little-endian machines
                            // that is bparam itself.
                            Array.Copy(BitConverter.GetBytes((Int16)bparam), 0, CacheOfConfigTable, i + 4, 1);


                            bparam = Convert.ToByte(slist[5 + len]);
                            Array.Copy(BitConverter.GetBytes((Int16)bparam), 0, CacheOfConfigTable, i + 5, 1);
                            i += 8;
                        }
                        break;
                    case TCX01:
                        for (len = 0; len + 5 < slist.Length; len += 6)
                        {
                            int id = Convert.ToInt32(slist[1 + len], 16);
                            Array.Copy(BitConverter.GetBytes(id), 0, CacheOfConfigTable, i, 4);

                            ushort uparam = Convert.ToUInt16(slist[4 + len]);
                            // TCX01 stores each speed times ten as a 16-bit value. For example,
                            // "3" and "7" become 30 at +4 and 70 at +6. The ushort wraps for
                            // inputs above 6553.
                            uparam *= 10;
                            Array.Copy(BitConverter.GetBytes(uparam), 0, CacheOfConfigTable, i + 4, 2);


                            uparam = Convert.ToUInt16(slist[5 + len]);
                            uparam *= 10;
                            Array.Copy(BitConverter.GetBytes(uparam), 0, CacheOfConfigTable, i + 6, 2);
                            i += 8;
                        }
                        break;
                }
                }

            }
            catch (IOException)
            {
            }
        }  
        string message;
        /// <summary>
        /// Stores the text in the shared field message and appends it from a new thread. A second
        /// call before that thread runs replaces the text.
        /// </summary>
        void ShowMessage(string v)
        {
            message = v;
            Thread thread = new Thread(display);
            thread.Start();
        }
        void display()
        {
            tb_information.Text += message;
        }



        /// <summary>
        /// Requests 64 bytes from the adapter at address and advances FirmwareAddress. Addresses
        /// from the base through base + 0xF000 in steps of 64 give 961 requests before it returns
        /// false.
        /// </summary>
        bool ReadFirmwareFromAdapter(int address)
        {
            if (address > (BASE_ADDR_OF_FIRMWARE + MAX_FIRMWARE_SIZE))
                return false;
            byte[] readdata = new byte[64];
            TypeOfData = isReadFirmware;
            readdata.SetValue((byte)0, 0);
            spy_tab.CopyTo(readdata, 0);
            // The address is written as 4 bytes right after the 6-byte read header.
            BitConverter.GetBytes(address).CopyTo(readdata, 6);
            FirmwareAddress = address + 64;
            usbHID.WriteUSBHID(readdata);
            return true;
        }
        /// <summary>
        /// Same request format as ReadFirmwareFromAdapter. Addresses from TABLEBASEADDRESS through
        /// +768 pass the check against +800, so 13 requests are sent.
        /// </summary>
        bool ReadTableData(int address)
        { 
            if(address > (TABLEBASEADDRESS + MAXLENNUM * 8))
               return false;
            byte[] readdata = new byte[64];
            TypeOfData = isReadTable;
            readdata.SetValue((byte)0, 0);
            spy_tab.CopyTo(readdata, 0);
            BitConverter.GetBytes(address).CopyTo(readdata, 6);
            TableAddress = address + 64;
            usbHID.WriteUSBHID(readdata);
            return true;
        }

        /// <summary>
        /// Routes each reply by TypeOfData. When it is isUpdate, no branch matches and the reply is
        /// dropped.
        /// </summary>
        private
        void usbHID_DataReceived(object sender, EventArgs e)
        {
            if (TypeOfData == isConfig)
            {
                usbHID_DataReceived4Config(sender, e);
             }
            else if (TypeOfData == isReadTable)
            {
                usbHID_DataReceived4ReadTable(sender, e);
            }
            else if (TypeOfData == isReadFirmware)
            {
                usbHID_DataReceived4ReadFirmware(sender, e);
            }
            else if (TypeOfData == isNone)
            {
                usbHID_DataReceived4WriteFirmware(sender, e);
            }
        }

        /// <summary>
        /// Drives the firmware write. In state 0 it reacts to the start acknowledgement or a check
        /// reply. In state 1 each reply sends the next chunk, until the padded length is passed.
        /// Then it reports completion and ends the process.
        /// </summary>
        private void usbHID_DataReceived4WriteFirmware(object sender, EventArgs e)
        {
            report rpt = (report)e;
            if (this.InvokeRequired)
            {
                // Pass same function to Invoke
                this.Invoke(new EventHandler(usbHID_DataReceived), new object[] { sender, e });
            }
            else
            {
                byte[] a = ((byte[])rpt.reportBuff.Clone());
                switch (state)
                {
                    case 0://准备阶段

                        // Replies without the 4-byte header shared by all the request tables are
                        // ignored in state 0.
                        if (a[0] != 0x95) break;
                        if (a[1] != 0x27) break;
                        if (a[2] != 0x68) break;
                        if (a[3] != 0x18) break;
                        if (a[4] == start_tab[4] && a[5] == start_tab[5])
                        {//上位机以及设备准备好开始传数据
                            tb_information.Text += "\r\n " + SelectDoubleLanguage("开始传送数据", "Start transmitting data");
                            // Sends the first chunk. Every later chunk is sent in response to the
                            // device's reply to the previous one.
                            StartWriteApp();
                            state = 1;
                        }
                        if (a[4] == check_tab[4] && a[5] == check_tab[5])
                        {//接收到检测数据的准备

                            version[0] = a[6];
                            version[1] = a[7];
                            version[2] = a[8];
                            if (isImage == 1)
                            {
                                // Lens ID is shown as hex, with the second byte padded to two
                                // digits. For example, 0x01 and 0x0A give "0x10A".
                                string m = "0x" + (String.Format("{0:X}{1:X2}", a[16], a[17]));
                                tb_information.Text += "\r\n " + SelectDoubleLanguage("镜头ID：", "Lens ID: ");
                                tb_information.Text += m;
                            }
                            else
                            {
                                tb_information.Text += "\r\n " + SelectDoubleLanguage("当前固件版本：", "Current firmware version: ");
                                tb_information.Text += String.Format("VER {0}.{1}.{2}", version[0], version[1], version[2]);
                            }
                        }
                        break;
                    case 1://收到数据开始写数据
                        int paddedLength;
                        paddedLength = FirmwareBin.Length;
                        //自动向上调整至1024的倍数，确保文件传输完每次调用写入
                        paddedLength = (paddedLength / 1024) * 1024 + 1024;
                        if (position_of_file <= paddedLength)
                        {
                            StartWriteApp();//动态循环写入数据
                            if (position_of_file > pro_Bar1.Maximum)
                                pro_Bar1.Value = pro_Bar1.Maximum;
                            else
                                pro_Bar1.Value = position_of_file;
                        }
                        else
                        {
                            tb_information.Text += "\r\n " + SelectDoubleLanguage("数据传送完毕", "Data transfer completed");
                            pro_Bar1.Value = pro_Bar1.Maximum;
                            String messageBoxCaption = SelectDoubleLanguage( String.Format("固件升级已完成，请拔掉USB连线", version[0], version[1], version[2]),
                                String.Format("Firmware upgrade completed , Unplug the USB connection, please", version[0], version[1], version[2]));
                            MessageBox.Show(messageBoxCaption);
                            // Ends the process right after the message box closes, so nothing
                            // after this runs.
                            Process.GetCurrentProcess().Kill();
                        }
                        break;
                }
           }
        }

        /// <summary>
        /// Appends each read-back reply to FirmwareBin and requests the next address. When the
        /// range ends, it merges CurrentItem into the cache, copies the table into the image and
        /// starts writing.
        /// </summary>
        private void usbHID_DataReceived4ReadFirmware(object sender, EventArgs e)
        {
            report rpt = (report)e;
            if (this.InvokeRequired)
            {
                // Pass same function to Invoke
                this.Invoke(new EventHandler(usbHID_DataReceived4ReadFirmware), new object[] { sender, e });
            }
            else
            {
                byte[] a = ((byte[])rpt.reportBuff.Clone());

                a.CopyTo(FirmwareBin, IndexOfFirmware);
                IndexOfFirmware += a.Count();
                pro_Bar1.Value = IndexOfFirmware;
                if (ReadFirmwareFromAdapter(FirmwareAddress) == false)
                {
                    PutItemToConfigCache(CurrentItem);
                    // 804 bytes is the 4-byte tag plus 100 records, placed at offset 0x1000 so the
                    // table sits at TABLEBASEADDRESS.
                    System.Array.Copy(CacheOfConfigTable, 0, FirmwareBin, TABLEBASEADDRESS - BASE_ADDR_OF_FIRMWARE, 804);
                    WriteDataToAdapter(BASE_ADDR_OF_FIRMWARE);
                }


            }
        }
        /// <summary>
        /// Sends start_tab as it stands. Setting TypeOfData to isNone first makes the
        /// acknowledgement go to the write handler in state 0.
        /// </summary>
        void WriteDataToAdapter(int address)
        {
            byte[] readdata = new byte[64];
            readdata.SetValue((byte)0, 0);
            start_tab.CopyTo(readdata, 0);
            TypeOfData = isNone;
            usbHID.WriteUSBHID(readdata);   //写入数据
        }

        /// <summary>
        /// Async web callback that starts a single read of the response body into the request
        /// state's buffer.
        /// </summary>
        void DownloadBinResponse(IAsyncResult ar)
        {
            RequestState rs = (RequestState)ar.AsyncState;
            rs.response = (HttpWebResponse)rs.request.EndGetResponse(ar);
            rs.streamResponse = rs.response.GetResponseStream();
            rs.streamResponse.BeginRead(rs.Buffer, 0, rs.Buffer.Length,
            new AsyncCallback(BinReadCallback), rs);
        }
        /// <summary>
        /// Keeps only the bytes returned by this one read as FirmwareBin. It then sends the start
        /// request with the current version.
        /// </summary>
        void BinReadCallback(IAsyncResult ar)
        {
            byte[] readdata = new byte[64];
            RequestState rs = (RequestState)ar.AsyncState;
            int read = rs.streamResponse.EndRead(ar);   
            FirmwareBin = new byte[read];
            Array.Copy(rs.Buffer, FirmwareBin, read);
            pro_Bar1.Maximum = read;
            readdata.SetValue((byte)0, 0);
            start_tab[6] = version[0];
            start_tab[7] = version[1];
            start_tab[8] = version[2];
            start_tab.CopyTo(readdata, 0);
            usbHID.WriteUSBHID(readdata);
        }

        /// <summary>
        /// On a WebException, the failure is reported and the chain stops, leaving the list empty.
        /// </summary>
        void DownloadListResponse(IAsyncResult ar)
        {
            RequestState rs = (RequestState)ar.AsyncState;
            try
            {
                rs.response = (HttpWebResponse)rs.request.EndGetResponse(ar);
            }
            catch (WebException)
            {
                tb_information.Text += "\r\n" + SelectDoubleLanguage("固件列表下载失败", "Firmware list download failed");
                return;
            }
            rs.streamResponse = rs.response.GetResponseStream();
            rs.streamResponse.BeginRead(rs.Buffer, 0, rs.Buffer.Length,
            new AsyncCallback(ListReadCallback), rs);
        }
        /// <summary>
        /// Appends each chunk to DataStream and reads again until a read returns 0. It then parses
        /// the whole text into list entries.
        /// </summary>
        void ListReadCallback(IAsyncResult ar)
        {
            RequestState rs = (RequestState)ar.AsyncState;
            Stream responseStream = rs.streamResponse;
            int read = responseStream.EndRead(ar);
            if (read == 0)
            {
                responseStream.Close();
                Byte[] byteArray = new Byte[rs.DataStream.Length];
                rs.DataStream.Seek(0, SeekOrigin.Begin);
                rs.DataStream.Read(byteArray, 0, byteArray.Length);
                string parstr = Encoding.ASCII.GetString(byteArray);
                // Splitting on both characters turns each CRLF into an empty entry, which the
                // check below skips.
                String[] result = parstr.Split(new char[] { '\r', '\n' });
                for(int i = 0;i < result.Length; i++)
                {
                    if (result[i] != "")
                    {
                        String[] li = result[i].Split(';');
                        // Each line is ';'-separated. Field 1 is the vendor ID and field 2 the
                        // product ID, both in hex, and fields up to index 6 must exist.
                        int vid = int.Parse(li[1], System.Globalization.NumberStyles.HexNumber);
                        int pid = int.Parse(li[2], System.Globalization.NumberStyles.HexNumber);
                        FirmwareList.Items.Add(new ListBoxItemEx(
                        40,li[0],li[4]+", "+li[3],li[6],li[5],vid,pid));
                    }
                }
                tb_information.Text += "\r\n" + SelectDoubleLanguage("固件列表下载完成", "Firmware list download completed");

            }
            else
            {
                rs.DataStream.Write(rs.Buffer, 0, read);
                responseStream.BeginRead(rs.Buffer, 0, rs.Buffer.Length,
                new AsyncCallback(ListReadCallback), rs);
            }
        }
        /// <summary>
        /// Wired to the Shown event, not Load. It subscribes to device events and starts the
        /// asynchronous list download.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            usbHID.DataReceived += new EventHandler(usbHID_DataReceived);
            usbHID.DeviceRemoved += new EventHandler(usbHID_DeviceRemoved);
            HttpWebRequest request = WebRequest.Create("http://updates.example/product/FIRMWARE_LIST.txt") as HttpWebRequest;
            RequestState rs = new RequestState();
            rs.request = request;
            //下载固件列表
            request.BeginGetResponse(new AsyncCallback(DownloadListResponse), rs);
            tb_information.Text += "\r\n" + SelectDoubleLanguage("正在下载固件列表", "Downloading firmware list");

        }

        /// <summary>
        /// SelectedItem must be set. img_Title is enabled only by On_ListBoxEX_Click.
        /// </summary>
        private void img_Title_Click(object sender, EventArgs e)
        {
            byte[] readdata = new byte[64];
            string devicePathName;
            int pid = (FirmwareList.SelectedItem as ListBoxItemEx).PID;
            int vid = (FirmwareList.SelectedItem as ListBoxItemEx).VID;

            devicePathName = Find_HID(vid, pid);
            if (devicePathName != "")
            {
                tb_information.Text = "";
                tb_information.Text += SelectDoubleLanguage(" 设备连接正常", " Device connected");
                usbHID.OpenUSBHid(devicePathName);
                pro_Bar1.Minimum = 0;
                readdata.SetValue((byte)0, 0);
                check_tab.CopyTo(readdata, 0);
                // Set before sending so that the check reply, routed to the write handler while
                // TypeOfData is isNone, displays the lens ID.
                isImage = 1;
                usbHID.WriteUSBHID(readdata);
                btn_send.Enabled = false;
                Thread.Sleep(500);
            }

        }


        /// <summary>
        /// Downloads the selected firmware synchronously into FirmwareBin in 64-byte reads. The
        /// array is sized from Content-Length, so the response must carry that header. Returns the
        /// image length.
        /// </summary>
        int ReadFirmwareFromWEB()
        {
            byte[] readstream = new byte[64];
            string url = (FirmwareList.SelectedItem as ListBoxItemEx).URL;
            WebRequest req = WebRequest.Create(url);
            HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
            Stream stream = rsp.GetResponseStream();
            FirmwareBin = new byte[(Int32)rsp.ContentLength];
            int Length;
            int j = 0;
            do
            {
                Length = stream.Read(readstream, 0, 64);
                for (int i = 0; i < Length; i++)
                    FirmwareBin[i + j] = readstream[i];
                j += Length;
            }
            while (Length != 0);
            rsp.Close();
            return FirmwareBin.Length;
        }
        /// <summary>
        /// Connects to the selected device, sends a check request, downloads the firmware, then
        /// sends the start request with version in bytes 6..8 to begin the write sequence.
        /// </summary>
        private void btn_send_Click(object sender, EventArgs e)
        {
            byte[] readdata = new byte[64];
            string devicePathName;
            int pid = (FirmwareList.SelectedItem as ListBoxItemEx).PID;
            int vid = (FirmwareList.SelectedItem as ListBoxItemEx).VID;


            // While TypeOfData is isUpdate, replies (including the one to this check request)
            // match no dispatcher branch.
            TypeOfData = isUpdate;
            devicePathName = Find_HID(vid, pid);
            if (devicePathName != "")
            {
                tb_information.Text = "";
                tb_information.Text += SelectDoubleLanguage(" 设备连接正常", " Device connected");
                usbHID.OpenUSBHid(devicePathName);
                pro_Bar1.Minimum = 0;
                readdata.SetValue((byte)0, 0);
                check_tab.CopyTo(readdata, 0);
                usbHID.WriteUSBHID(readdata);
                btn_send.Enabled = false;
                Thread.Sleep(500);
                

                tb_information.Text += "\r\n" + SelectDoubleLanguage(" 正在下载固件", "Downloading firmware");
                pro_Bar1.Maximum = ReadFirmwareFromWEB(); //固件
                //发送数据
                TypeOfData = isNone;
                readdata.SetValue((byte)0, 0);
                start_tab[6] = version[0];
                start_tab[7] = version[1];
                start_tab[8] = version[2];
                start_tab.CopyTo(readdata, 0);
                usbHID.WriteUSBHID(readdata);   //先发送一个数据判断下载的固件是否正常，数据写入正常，连续读写数据写入
            } 
            else
            {
                tb_information.Text = "";
                tb_information.Text += SelectDoubleLanguage("没有可用设备连接", "Device not connected");
                tb_information.Text += SelectDoubleLanguage("\r\n请关闭程序并连接设备", "\r\nClose the program and connect the device please");
                btn_send.Enabled = false;
            }
        }

        /// <summary>
        /// Connects to the selected device and sends a check request with an address in bytes 6..9.
        /// TypeOfData is isConfig, so the reply opens the config dialog.
        /// </summary>
        private void btn_cfg_Click(object sender, EventArgs e)
        {
            byte[] readdata = new byte[64];
            int address = 0x08004000;
            string devicePathName;
            int pid = (FirmwareList.SelectedItem as ListBoxItemEx).PID;
            int vid = (FirmwareList.SelectedItem as ListBoxItemEx).VID;

            devicePathName = Find_HID(vid, pid);
            if (devicePathName != "")
            {
                // Reset here so any later table replies are appended from the start of the cache.
                IndexOfCache = 0;
                tb_information.Text = "";
                tb_information.Text += SelectDoubleLanguage(" 设备连接正常", " Device connected");
                usbHID.OpenUSBHid(devicePathName);
                TypeOfData = isConfig;
                readdata.SetValue((byte)0, 0);
                check_tab.CopyTo(readdata, 0);
                BitConverter.GetBytes(address).CopyTo(readdata, 6);
                usbHID.WriteUSBHID(readdata);
                Thread.Sleep(500);
            }

        }

        /// <summary>
        /// 类：请求状态
        /// </summary>
        public class RequestState
        {
            /// <summary>
            /// Each RequestState has a 1 MiB buffer that is reused for every read. DataStream
            /// gathers the list chunks until the end of the stream.
            /// </summary>
            const int BUFFER_SIZE = 1024 * 1024;
            public StringBuilder requestData;
            public byte[] Buffer;
            public HttpWebRequest request;
            public HttpWebResponse response;
            public Stream streamResponse;
            public MemoryStream DataStream;
            public RequestState()
            {
                Buffer = new byte[BUFFER_SIZE];
                requestData = new StringBuilder("");
                request = null;
                streamResponse = null;
                DataStream = new MemoryStream();
            }
        }
    }
}
