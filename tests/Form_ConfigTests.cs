using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace USBHIDControl.Tests
{
    /// <summary>
    /// The lens dialog in this process, shown without a modal loop so its controls can be used.
    /// </summary>
    public class Form_ConfigTests : IDisposable
    {
        readonly Form_Config dialog = Gui.Invoke(() => { Form_Config d = new Form_Config(); d.Show(); return d; });
        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".idl");

        public void Dispose()
        {
            Gui.Invoke(() => dialog.Close());
            File.Delete(file);
        }

        ListBox Lenses
        {
            get { return Gui.Get<ListBox>(dialog, "listBoxOfLen"); }
        }

        int Slider(string trackBar)
        {
            return Gui.Invoke(() => Gui.Get<TrackBar>(dialog, trackBar).Value);
        }

        [Fact]
        public void TheSavedListIsReadBack()
        {
            string[] lenses = { "Wide->0x3C4D->24->70->4->12", "->0x5E->35->35->6->6", "Prime->0x1A->50->50->9->9" };
            Gui.Invoke(() =>
            {
                Gui.Call(dialog, "SetFileName", file);
                Lenses.Items.AddRange(lenses);
                Gui.Call(dialog, "SaveList2File");
            });
            Assert.Equal("Wide\r0x3C4D\r24\r70\r4\r12\r\r0x5E\r35\r35\r6\r6\rPrime\r0x1A\r50\r50\r9\r9\r", File.ReadAllText(file));

            Gui.Invoke(() => Lenses.Items.Clear());
            Assert.Equal(File.ReadAllBytes(file).Length, Gui.Invoke(() => Gui.Call(dialog, "GetListFromFile")));
            Assert.Equal(lenses, Gui.Invoke(() => Lenses.Items.Cast<string>().ToArray()));
        }

        [Fact]
        public void JoinThenChoosingTheItemGivesEachSpeedToItsSlider()
        {
            // An item whose ID only starts with the joined one is another lens.
            Gui.Invoke(() =>
            {
                Lenses.Items.Add("Tele->0x1A2BC->70->200->6->8");
                dialog.LenName = "Zoom";
                dialog.ID = 0x1A2B;
                dialog.Min_focal_length = 18;
                dialog.Max_focal_length = 55;
                dialog.Speed_at_min = 5;
                dialog.Speed_at_max = 9;
            });
            Gui.Raise(Gui.Get<Button>(dialog, "button3"), "OnClick");

            Assert.Equal(new[] { "Tele->0x1A2BC->70->200->6->8", "Zoom->0x1A2B->18->55->5->9" }, Gui.Invoke(() => Lenses.Items.Cast<string>().ToArray()));
            Assert.Equal(1, Gui.Invoke(() => Lenses.SelectedIndex));
            Assert.Equal(5, Slider("trackBar1"));
            Assert.Equal(9, Slider("trackBar2"));
            Assert.True(Gui.Invoke(() => Gui.Get<Button>(dialog, "button_ok").Enabled));
        }

        [Fact]
        public void WithEqualFocalLengthsTheFirstSliderSetsBothSpeeds()
        {
            TrackBar first = Gui.Get<TrackBar>(dialog, "trackBar1");
            Gui.Invoke(() =>
            {
                Lenses.Items.Add("Prime->0x1A->50->50->4->4");
                Lenses.SelectedIndex = 0;
                first.Value = 8;
            });
            Gui.Raise(first, "OnScroll");

            Assert.False(Gui.Invoke(() => Gui.Get<TrackBar>(dialog, "trackBar2").Enabled));
            Assert.Equal("Prime->0x1A->50->50->8->8", Gui.Invoke(() => (string)Lenses.Items[0]));
            Assert.Equal(8, Slider("trackBar2"));
        }
    }
}
