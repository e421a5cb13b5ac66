/*
 * Starts the application with DPI awareness and visual styles, then runs Form1 on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace USBHIDControl
{
    static class Program
    {
        //This function will make the listbox font size corresponds to screen resolution
        [DllImport("user32.dll")]
        static extern void SetProcessDPIAware();
        [STAThread]
        static void Main()
        {
            // Must run before any window is created, so Windows stops bitmap-scaling this process.
            SetProcessDPIAware();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
