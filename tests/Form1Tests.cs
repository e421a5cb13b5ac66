using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace USBHIDControl.Tests
{
    /// <summary>
    /// The main window in this process, with the stand-in server and adapter. The adapter goes
    /// away for good in the last test, so the tests run in the order of their names.
    /// </summary>
    [TestCaseOrderer("USBHIDControl.Tests.ByName", "USBHIDControl.Tests")]
    public class Form1Tests : IDisposable
    {
        readonly Form1 form;

        public Form1Tests()
        {
            form = Gui.Invoke(() => { Form1 f = new Form1(); f.Show(); return f; });
            Gui.WaitFor(() => Box.Contains("Firmware list download completed"), "the firmware list");
        }

        public void Dispose()
        {
            Gui.Invoke(() => form.Close());
        }

        string Box
        {
            get { return Gui.Invoke(() => Gui.Get<TextBox>(form, "tb_information").Text); }
        }

        bool Enabled(string button)
        {
            return Gui.Invoke(() => Gui.Get<Control>(form, button).Enabled);
        }

        void Choose(int index)
        {
            ListBox list = Gui.Get<ListBox>(form, "FirmwareList");
            Gui.Invoke(() => list.SelectedIndex = index);
            Gui.Raise(list, "OnClick");
        }

        [Fact]
        public void ChoosingAnEntryShowsItsNotesAndEnablesConfigForQualifyingEntries()
        {
            string[] notes = { "TZC-01 firmware 2.1.0", "TCX-01 firmware 4.0.2", "TZC-01 firmware 1.3.0", "TZE-01 firmware 1.0.4" };
            bool[] config = { true, true, false, false };
            for (int i = 0; i < notes.Length; i++)
            {
                Choose(i);
                Assert.Contains(notes[i], Box);
                Assert.True(Enabled("btn_send"));
                Assert.True(Enabled("img_Title"));
                Assert.Equal(config[i], Enabled("btn_cfg"));
            }
        }

        [Fact]
        public void ImageClickPrintsTheAdaptersLensId()
        {
            Environment.SetEnvironmentVariable("ADAPTER_LENS", "5E6F,24,70");
            Choose(0);
            Gui.Raise(Gui.Get<Control>(form, "img_Title"), "OnClick");

            Gui.WaitFor(() => Box.Contains("Lens ID: 0x5E6F"), "the lens ID");
            Assert.StartsWith(" Device connected", Box);
        }

        [Fact]
        public void StartListsTheServersEntries()
        {
            string[] entries = Gui.Invoke(() => Gui.Get<ListBox>(form, "FirmwareList").Items.Cast<object>()
                .Select(item => Gui.Get<string>(item, "Title") + " " + Gui.Get<string>(item, "Body")).ToArray());

            Assert.Equal(new[] { "VELRELIN TZC-01 2026-06-01, VER 2.1.0", "VELRELIN TCX-01 2026-05-12, VER 4.0.2",
                "VELRELIN TZC-01 2025-11-20, VER 1.3.0", "VELRELIN TZE-01 2026-02-03, VER 1.0.4" }, entries);
            Assert.False(Enabled("btn_send"));
            Assert.False(Enabled("btn_cfg"));
        }

        [Fact]
        public void UpdateWithoutItsAdapterAsksToConnectIt()
        {
            string flash = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            Environment.SetEnvironmentVariable("ADAPTER_FLASH", flash);
            Choose(3);
            Gui.Raise(Gui.Get<Control>(form, "btn_send"), "OnClick");

            Assert.Equal("Device not connected\r\nClose the program and connect the device please", Box);
            Assert.False(Enabled("btn_send"));
            Assert.False(File.Exists(flash));
        }

        [Fact]
        public void WhenTheAdapterGoesAwayTheBoxSaysNotConnected()
        {
            Environment.SetEnvironmentVariable("ADAPTER_UNPLUG", "1");
            try
            {
                Choose(0);
                Gui.Raise(Gui.Get<Control>(form, "img_Title"), "OnClick");
                Gui.WaitFor(() => Box.Contains("Lens ID"), "the lens ID");

                Gui.WaitFor(() => Box == "Device not connected", "the removal");
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADAPTER_UNPLUG", null);
            }
        }
    }

    public class Form1WithoutServerTests
    {
        [Fact]
        public void StartWithoutTheServerSaysTheListFailed()
        {
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                Form1 form = Gui.Invoke(() => { Form1 f = new Form1(); f.Show(); return f; });
                Gui.WaitFor(() => Gui.Get<TextBox>(form, "tb_information").Text.Contains("Firmware list download failed"), "the failure");
                Gui.Invoke(() => form.Close());
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
