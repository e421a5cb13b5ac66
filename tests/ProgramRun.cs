using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace USBHIDControl.Tests
{
    /// <summary>
    /// The built program run as its own process in a folder of its own, with the stand-ins, and
    /// driven on the display with xdotool. Points are given in the designer's coordinates of a
    /// window and scaled to its size on the screen.
    /// </summary>
    sealed class ProgramRun : IDisposable
    {
        public const string Main = "VELRELIN Adapter Update App";
        public const string Config = "Config len focus data";
        static readonly string Top = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..");
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly Process process;

        public ProgramRun()
        {
            Directory.CreateDirectory(Folder);
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Top, "src/bin/Debug/net48/USBHIDControl.exe") + "\"");
            info.UseShellExecute = false;
            info.WorkingDirectory = Folder;
            info.EnvironmentVariables["ADAPTER_FLASH"] = Flash;
            info.EnvironmentVariables["ADAPTER_LENS"] = "1A2B,18,55";
            info.EnvironmentVariables.Remove("ADAPTER_UNPLUG");
            process = Process.Start(info);
        }

        public string Flash
        {
            get { return Path.Combine(Folder, "adapter-flash.bin"); }
        }

        static string Xdotool(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process xdotool = Process.Start(info))
            {
                if (!xdotool.WaitForExit(30000))
                {
                    xdotool.Kill();
                    xdotool.WaitForExit();
                }
                Assert.True(xdotool.ExitCode == 0, "xdotool " + arguments);
                return xdotool.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// The screen point of (x, y) in the window with that title, whose designer size is width
        /// by height; dy is added in screen pixels.
        /// </summary>
        static string Locate(string title, int width, int height, int x, int y, int dy = 0)
        {
            string window = Xdotool("search --sync --onlyvisible --name \"^" + title + "$\"").Split('\n')[0];
            int left = 0, top = 0, right = 0, bottom = 0;
            foreach (string line in Xdotool("getwindowgeometry --shell " + window).Split('\n'))
            {
                string[] pair = line.Split('=');
                if (pair[0] == "X") left = int.Parse(pair[1]);
                if (pair[0] == "Y") top = int.Parse(pair[1]);
                if (pair[0] == "WIDTH") right = int.Parse(pair[1]);
                if (pair[0] == "HEIGHT") bottom = int.Parse(pair[1]);
            }
            return (left + x * right / width) + " " + (top + y * bottom / height + dy);
        }

        public void Click(string title, int width, int height, int x, int y, int dy = 0)
        {
            Xdotool("mousemove --sync " + Locate(title, width, height, x, y, dy) + " click 1");
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Waits for the firmware list, then chooses an entry: 40 pixels a row below the title image.
        /// </summary>
        public void Choose(int entry)
        {
            Xdotool("search --sync --onlyvisible --name \"^" + Main + "$\"");
            Thread.Sleep(3000);
            Click(Main, 629, 854, 314, 192, 40 * entry + 20);
        }

        /// <summary>
        /// Waits until the flash image has its length, then closes the message box, which shows
        /// over the middle of the main window and takes the keys there, after which the program ends.
        /// </summary>
        public byte[] FlashedImage(int length)
        {
            for (int i = 0; i < 600 && !(File.Exists(Flash) && new FileInfo(Flash).Length >= length); i++)
                Thread.Sleep(100);
            string middle = Locate(Main, 629, 854, 314, 427);
            for (int i = 0; i < 15 && !process.HasExited; i++)
            {
                Thread.Sleep(1000);
                Xdotool("mousemove --sync " + middle + " key Return");
            }
            Assert.True(process.HasExited, "the program ends");
            return File.ReadAllBytes(Flash);
        }

        /// <summary>
        /// The served firmware followed by the zero blocks that Form1 sends after it: up to the
        /// next 1024-byte boundary and one block beyond.
        /// </summary>
        public static byte[] Padded(string firmware)
        {
            byte[] served = File.ReadAllBytes(Path.Combine(Top, "stubs/www/product", firmware));
            byte[] image = new byte[served.Length / 1024 * 1024 + 1024 + 64];
            served.CopyTo(image, 0);
            return image;
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            Directory.Delete(Folder, true);
        }
    }
}
