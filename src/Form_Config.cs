/*
 * Edits a list of lenses held as text items in listBoxOfLen, each of the form
 * name->0xID->min->max->speed->speed. Selecting an item parses it into the properties below, whose
 * setters also refresh their labels, and loads the sliders. Moving a slider rewrites the last two
 * fields of the selected item in place. Join builds an item from the labels and name box, and
 * replaces an item whose ID field equals the ID label once the user confirms. The list is read
 * from and written to the file named through SetFileName, with every field ended by a carriage
 * return, so SetFileName must run before GetListFromFile or SaveList2File.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;



namespace USBHIDControl
{
    public partial class Form_Config : Form
    {
  
        /// <summary>
        /// Starts at 3, matching the designer's slider Minimum and the label's initial text.
        /// </summary>
        private int speed_at_min = 3;
        /// <summary>
        /// The setter keeps the label in step; button3_Click reads that label, not this field, when
        /// it builds an item.
        /// </summary>
        public int Speed_at_min
        {
            set 
            { 
                speed_at_min = value;
                label_speed_at_min_length.Text = speed_at_min.ToString();
            }
            get
            {
                return speed_at_min;
            }
        }

        private int speed_at_max = 3;
        public int Speed_at_max
        {
            set
            {
                speed_at_max = value;
                label_speed_at_max_length.Text = speed_at_max.ToString();
            }
            get
            {
                return speed_at_max;
            }
        }

        private int min_focal_length;
        /// <summary>
        /// Shown with an mm suffix; only the bare number goes into list items.
        /// </summary>
        public int Min_focal_length
        {
            set
            {
                min_focal_length = value;
                label_min_length.Text = min_focal_length.ToString() + "mm";
            }
            get
            {
                return min_focal_length;
            }
        }
        private int max_focal_length;
        public int Max_focal_length
        {
            set
            {
                max_focal_length = value;
                label_max_length.Text = max_focal_length.ToString() + "mm";
            }
            get
            {
                return max_focal_length;
            }
        }

        private int id;
        /// <summary>
        /// Shown as upper-case hex with a 0x prefix, e.g. 26 becomes 0x1A; this label text is what
        /// button3_Click writes into items and searches for.
        /// </summary>
        public int ID
        {
            set
            {
                id = value;
                label_id.Text = "0x" + Convert.ToString(id,16).ToUpper();
            }
            get
            {
                return id;
            }
        }

        private string lenname;
        /// <summary>
        /// Setting it also fills the name box, but text typed into the box does not flow back into
        /// this field; button3_Click reads the box directly.
        /// </summary>
        public string LenName
        {
            set
            {
                lenname = value;
                text_Name.Text = lenname;
            }
            get
            {
                return lenname;
            }
        }

        /// <summary>
        /// Sliders stay disabled until a list item is selected, because the scroll handlers rewrite
        /// the selected item and need one to exist.
        /// </summary>
        public Form_Config()
        {
            InitializeComponent();
            this.trackBar1.Enabled = false;
            this.trackBar2.Enabled = false;
        }

        /// <summary>
        /// A disabled trackBar2 means the lens has equal focal-length ends, so the max-end speed is
        /// forced to follow this slider. The selected item is split by first turning each -&gt;
        /// into %, because String.Split here takes single characters; fields therefore must not
        /// contain %. Fields 4 and 5 are replaced and the item is rebuilt, e.g.
        /// Lens-&gt;0x1A-&gt;18-&gt;55-&gt;5-&gt;7 with this slider at 9 becomes
        /// Lens-&gt;0x1A-&gt;18-&gt;55-&gt;9-&gt;7.
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            if(this.trackBar2.Enabled == false)
            {
                this.trackBar2.Value = this.trackBar1.Value;
                Speed_at_max = this.trackBar1.Value;
            }
            Speed_at_min = this.trackBar1.Value;
            string s = this.listBoxOfLen.SelectedItem.ToString().Replace("->", "%");
            string[] ss = s.Split(new Char[] { '%' });
            ss[4] = this.trackBar1.Value.ToString();
            ss[5] = this.trackBar2.Value.ToString();
            this.listBoxOfLen.Items[this.listBoxOfLen.SelectedIndex] = ss[0] + "->" + ss[1] + "->" + ss[2] + "->" + ss[3] + "->" + ss[4] + "->" + ss[5];
        }

        /// <summary>
        /// Same rewrite as trackBar1_Scroll; this slider is enabled only when the two focal lengths
        /// differ, so nothing is mirrored here.
        /// </summary>
        private void trackBar2_Scroll(object sender, EventArgs e)
        {
            Speed_at_max = this.trackBar2.Value;
            string s = this.listBoxOfLen.SelectedItem.ToString().Replace("->", "%");
            string[] ss = s.Split(new Char[] { '%' });
            ss[4] = this.trackBar1.Value.ToString();
            ss[5] = this.trackBar2.Value.ToString();
            this.listBoxOfLen.Items[this.listBoxOfLen.SelectedIndex] = ss[0] + "->" + ss[1] + "->" + ss[2] + "->" + ss[3] + "->" + ss[4] + "->" + ss[5];
        }

        /// <summary>
        /// An item counts as the same lens when its ID field is the current ID label text. After
        /// OK it is overwritten in place and reselected; after Cancel nothing changes. Either way
        /// the method returns without appending.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            string s;
            for (int i = 0; i < this.listBoxOfLen.Items.Count; i++)
            {
                string ss = this.listBoxOfLen.Items[i].ToString();
                if (ss.Replace("->", "%").Split('%')[1] == this.label_id.Text)
                {
                    if (MessageBox.Show("This len is already in list,Do you confirm to change?", "Warning", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        // Built from the label texts, so the ID keeps its 0x form and the speeds
                        // are the values last shown.
                        s = this.text_Name.Text + "->" + this.label_id.Text + "->" + this.Min_focal_length.ToString() + "->" + this.Max_focal_length.ToString() + "->" + this.label_speed_at_min_length.Text + "->" + this.label_speed_at_max_length.Text;
                        this.listBoxOfLen.Items[i] = s;  
                        this.listBoxOfLen.SetSelected(i, true);
                    }
                    return;
                }
            }
            
            s = this.text_Name.Text + "->" + this.label_id.Text + "->" + this.Min_focal_length.ToString() + "->" + this.Max_focal_length.ToString() + "->" + this.label_speed_at_min_length.Text + "->" + this.label_speed_at_max_length.Text;
            this.listBoxOfLen.Items.Add(s);
            // Selecting the new last item changes the selection, which raises SelectedIndexChanged
            // and reloads the sliders and properties from it.
            this.listBoxOfLen.SetSelected(this.listBoxOfLen.Items.Count - 1, true);
        }

        /// <summary>
        /// Disables the sliders and OK until the user selects an item, then reads the whole file.
        /// Returns the number of bytes read, or 0 after an IOException, in which case the list is
        /// left empty.
        /// </summary>
        internal int GetListFromFile()
        {
            this.trackBar1.Enabled = false;
            this.trackBar2.Enabled = false;
            this.button_ok.Enabled = false;
            try
            {
                using (FileStream fs = new FileStream(list_file_name, FileMode.Open))
                {
                byte[] data = new byte[fs.Length];             

                fs.Read(data, 0, data.Length);

                char[] rplc = { '\r' };
                string getStr = Encoding.Default.GetString(data, 0, data.Length);
                // Decoded with the system's default ANSI code page and split on carriage returns,
                // keeping empty fields such as an empty name; every six pieces make one item, and
                // the empty piece after the last \r is left, e.g.
                // A\r0x1\r10\r20\r3\r4\r gives A->0x1->10->20->3->4.
                string[] getStrArr = getStr.Split(rplc, StringSplitOptions.None);
                this.listBoxOfLen.Items.Clear();
                for (int i = 0; i + 5 < getStrArr.Length; i += 6)
                {
                    listBoxOfLen.Items.Add(getStrArr[i] + "->" + getStrArr[i + 1] + "->" + getStrArr[i + 2] + "->" + getStrArr[i + 3]+"->"+ getStrArr[i+4] + "->" + getStrArr[i+5]);
                }
                fs.Close();
                return data.Length;
                }
            }
            catch (IOException e)
            {
                this.listBoxOfLen.Items.Clear();
                Console.WriteLine("An IO exception has been thrown!###" + e.Message);
                return 0;
                
            }

        }

        /// <summary>
        /// Writes the exact inverse of GetListFromFile's parsing: each -&gt; becomes \r and every
        /// item gets a trailing \r. FileMode.Create truncates any existing file, so the list
        /// replaces its previous contents; IO errors are only logged to the console.
        /// </summary>
        internal void SaveList2File()
        {
            try
            {
                FileStream fs = new FileStream(list_file_name, FileMode.Create);
                foreach (string item in listBoxOfLen.Items)
                {
                    string str = item.Replace("->", "\r") + "\r";
                    byte[] tobyte = Encoding.Default.GetBytes(str);                                     
                    fs.Write(tobyte, 0, tobyte.Length);
                }
                fs.Close();
            }
            catch (IOException e)
            {
                Console.WriteLine("An IO exception has been thrown!###" + e.Message);
            }
            
        }

        private string list_file_name;
        private void listBoxOfLen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Null when the selection is cleared, for example by Items.Clear in GetListFromFile.
            if (this.listBoxOfLen.SelectedItem == null) return;
            this.trackBar1.Enabled = true;
            this.button_ok.Enabled = true;
            string s  = this.listBoxOfLen.SelectedItem.ToString().Replace("->","%");
            string[] ss = s.Split(new Char[] { '%' });
            // Setting Value in code does not raise Scroll, so the item text is not rewritten here;
            // a stored speed outside the slider's current Minimum..Maximum makes TrackBar throw
            // ArgumentOutOfRangeException.
            this.trackBar1.Value = Convert.ToInt32(ss[4]);
            this.trackBar2.Value = Convert.ToInt32(ss[5]);
            // The prefix is stripped and the rest parsed as hex, e.g. 0x1A gives 26, which the ID
            // setter formats back to 0x1A.
            this.ID = Convert.ToInt32((ss[1].Replace("0x", "")),16);
            this.LenName = ss[0];

            this.Min_focal_length = Convert.ToInt32(ss[2]);
            this.Max_focal_length = Convert.ToInt32(ss[3]);

            this.Speed_at_min = Convert.ToInt32(ss[4]);
            this.Speed_at_max = Convert.ToInt32(ss[5]);

            // Equal ends get a single speed: trackBar2 is locked and trackBar1_Scroll then copies
            // its value into it.
            if (this.Min_focal_length == this.Max_focal_length)
                this.trackBar2.Enabled = false;
            else
                this.trackBar2.Enabled = true;

        }

        internal void SetFileName(string name)
        {
            this.list_file_name = name;
        }

        /// <summary>
        /// Widens both sliders to 2..100 and resets the displayed speeds to 2; only labels and
        /// fields change for the speeds, while TrackBar itself pulls any slider Value into the new
        /// range.
        /// </summary>
        internal void UpdateUI4TCX01()
        {
            this.trackBar1.Maximum = 100;
            this.trackBar1.Minimum = 2;

            this.trackBar2.Maximum = 100;
            this.trackBar2.Minimum = 2;

            this.Speed_at_min = 2;
            this.Speed_at_max = 2;

        }
        /// <summary>
        /// Restores the designer's 3..20 range; Maximum is set first, so a Value above 20 is pulled
        /// down before Minimum is raised to 3.
        /// </summary>
        internal void UpdateUI4TZC01()
        {
            this.trackBar1.Maximum = 20;
            this.trackBar1.Minimum = 3;

            this.trackBar2.Maximum = 20;
            this.trackBar2.Minimum = 3;

            this.Speed_at_min = 3;
            this.Speed_at_max = 3;

        }
    }
    //auto create min height item
    class ListBoxItemEx
    {
        public string Title;    //title
        public string Body;
        public string NotesURL;
        public int Height;       //drawing height
        public string URL;
        public int VID;
        public int PID;
        /// <summary>
        /// One entry for ListBoxEX; Height drives both OnMeasureItem and the font sizes in OnPaint.
        /// </summary>
        public ListBoxItemEx(int height, string title, string body, string notesURL, string url, int vid, int pid)
        {
            this.Height = height;
            this.Title = title;
            this.Body = body;
            this.NotesURL = notesURL;
            this.URL = url;
            this.VID = vid;
            this.PID = pid;
        }
    }
    //create for auto. size
    class ListBoxEX : System.Windows.Forms.ListBox
    {
        /// <summary>
        /// OwnerDrawVariable makes the base class ask OnMeasureItem for each row height; UserPaint
        /// with double buffering routes all drawing through OnPaint below.
        /// </summary>
        public ListBoxEX()
        {
            this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
        }
        public event System.EventHandler ListBoxEX_Clicked;

        /// <summary>
        /// Refresh repaints first so the new selection highlight shows before subscribers of
        /// ListBoxEX_Clicked run.
        /// </summary>
        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            this.Refresh();
            if (ListBoxEX_Clicked != null)
                ListBoxEX_Clicked.Invoke(this, e);
        }
        //height overwrite
        protected override void OnMeasureItem(System.Windows.Forms.MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            // Every item must be a ListBoxItemEx; the as cast gives null for any other object, and
            // reading Height would then throw.
            ListBoxItemEx item = (this.Items[e.Index]) as ListBoxItemEx;
            e.ItemHeight = item.Height;
        }
        //重构列表窗口的绘图事件
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
      
            // Background first, then each item rectangle is filled again, light blue when
            // selected. Font sizes come from the height minus 6: with Height 48 the title is 42*4/7
            // = 24 px and the body is 42*3/7 = 18 px, drawn 42*2/3 = 28 px below the row top.
            e.Graphics.FillRectangle(Brushes.LightGray, new Rectangle(0, 0, Width, Height));

            for (int i = 0; i < Items.Count; i++)
            {
                ListBoxItemEx item = (this.Items[i]) as ListBoxItemEx;
                Rectangle r = this.GetItemRectangle(i);
                if (i == this.SelectedIndex)
                {
                    e.Graphics.FillRectangle(Brushes.LightBlue, r);
                    Font font1 = new Font("", (item.Height - 6) * 4 / 7, GraphicsUnit.Pixel);
                    e.Graphics.DrawString(item.Title, font1, Brushes.Black, new PointF(r.Left + 3, r.Top));
                    Font font2 = new Font("", (item.Height - 6) * 3 / 7, GraphicsUnit.Pixel);
                    e.Graphics.DrawString(item.Body, font2, Brushes.Black, new PointF(r.Left + 3, r.Top + (item.Height - 6) * 2 / 3));
                    font1.Dispose();
                    font2.Dispose();
                }

                else
                {
                    e.Graphics.FillRectangle(Brushes.LightGray, r);
                    Font font1 = new Font("", (item.Height - 6) * 4 / 7, GraphicsUnit.Pixel);
                    e.Graphics.DrawString(item.Title, font1, Brushes.Black, new PointF(r.Left + 3, r.Top));
                    Font font2 = new Font("", (item.Height - 6) * 3 / 7, GraphicsUnit.Pixel);
                    e.Graphics.DrawString(item.Body, font2, Brushes.Black, new PointF(r.Left + 3, r.Top + (item.Height - 6) * 2 / 3));
                    font1.Dispose();
                    font2.Dispose();
                }
            }       
        }
    }
}
