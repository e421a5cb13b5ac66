using System;
using System.IO;
using Xunit;

namespace USBHIDControl.Tests
{
    /// <summary>
    /// Update and Config end with Process.Kill, so each runs the built program as its own process.
    /// </summary>
    public class FlashTests
    {
        [Fact]
        public void UpdateFlashesTheChosenFirmware()
        {
            using (ProgramRun run = new ProgramRun())
            {
                run.Choose(0);
                run.Click(ProgramRun.Main, 629, 854, 315, 746);

                byte[] expected = ProgramRun.Padded("TZC01_V2.1.0.bin");
                Assert.Equal(expected, run.FlashedImage(expected.Length));
            }
        }

        // A lens from the list file, the second one without a name, and the adapter's lens, joined
        // in the dialog with the lowest speed of the adapter type's sliders.
        [Theory]
        [InlineData(0, "TZC01_V2.1.0.bin", "lenlist-tzc01.idl", 3, "Wide")]
        [InlineData(1, "TCX01_V4.0.2.bin", "lenlist-tcx01.idl", 2, "")]
        public void ConfigFlashesTheLensTableWithTheFirmware(int entry, string firmware, string list, int lowest, string name)
        {
            using (ProgramRun run = new ProgramRun())
            {
                File.WriteAllText(Path.Combine(run.Folder, list), name + "\r0x3C4D\r24\r70\r4\r12\r");
                run.Choose(entry);
                run.Click(ProgramRun.Main, 629, 854, 314, 814);
                run.Click(ProgramRun.Config, 665, 1003, 71, 270);
                run.Click(ProgramRun.Config, 665, 1003, 194, 951);

                byte[] expected = ProgramRun.Padded(firmware);
                Array.Clear(expected, 0x1004, 800);
                int[,] lenses = { { 0x3C4D, 4, 12 }, { 0x1A2B, lowest, lowest } };
                for (int i = 0; i < 2; i++)
                {
                    int at = 0x1004 + 8 * i;
                    BitConverter.GetBytes(lenses[i, 0]).CopyTo(expected, at);
                    if (entry == 0)
                    {
                        expected[at + 4] = (byte)lenses[i, 1];
                        expected[at + 5] = (byte)lenses[i, 2];
                    }
                    else
                    {
                        BitConverter.GetBytes((ushort)(lenses[i, 1] * 10)).CopyTo(expected, at + 4);
                        BitConverter.GetBytes((ushort)(lenses[i, 2] * 10)).CopyTo(expected, at + 6);
                    }
                }
                Assert.Equal(expected, run.FlashedImage(expected.Length));
                Assert.Equal(name + "\r0x3C4D\r24\r70\r4\r12\rno name\r0x1A2B\r18\r55\r" + lowest + "\r" + lowest + "\r",
                    File.ReadAllText(Path.Combine(run.Folder, list)));
            }
        }
    }
}
