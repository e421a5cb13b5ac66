using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The windows of in-process tests and of the program runs share one display: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace USBHIDControl.Tests
{
    /// <summary>
    /// One UI thread with a message loop for the forms of in-process tests, and reflection on
    /// their private members.
    /// </summary>
    static class Gui
    {
        static readonly Control invoker = Start();

        static Control Start()
        {
            Control control = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                ready.Set();
                // The program updates its controls from other threads too; should that ever break
                // the message loop, it is reported and started again, so later tests still run.
                while (true)
                {
                    try
                    {
                        Application.Run();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("The message loop stopped: " + e);
                    }
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static T Invoke<T>(Func<T> function)
        {
            if (!invoker.InvokeRequired)
                return function();
            IAsyncResult call = invoker.BeginInvoke(function);
            for (int i = 0; i < 12000 && !call.IsCompleted; i++)
                Thread.Sleep(10);
            Assert.True(call.IsCompleted, "The UI thread answers");
            return (T)invoker.EndInvoke(call);
        }

        public static void Invoke(Action action)
        {
            Invoke(() => { action(); return true; });
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Raises a control's event as the user does, through its protected On... method.
        /// </summary>
        public static void Raise(Control control, string method)
        {
            Invoke(() => Call(control, method, EventArgs.Empty));
        }

        public static object Call(object owner, string method, params object[] arguments)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, arguments);
        }

        public static void WaitFor(Func<bool> condition, string what, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Invoke(condition))
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Runs the test cases of a class in the order of their names.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(c => c.TestMethod.Method.Name);
        }
    }
}
