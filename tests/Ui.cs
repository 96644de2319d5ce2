/*
 * Start queues a test body on one background thread that runs the queued bodies one after another,
 * and returns a task that completes with the body or faults with its exception. Run waits on that
 * task from the test thread and rethrows the body's own exception. Pump keeps messages flowing on
 * the UI thread while a test waits for a condition. When a body fails, its forms are closed before
 * the failure is reported.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obrotro.DesktopViewer;
using Xunit;

namespace CDViewer.Tests
{
    /// <summary>
    /// Runs every window of the tests on one STA thread, as the program keeps its windows on one
    /// UI thread.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Shared by all tests; bodies run in the order they are added, never two at once.
        /// </summary>
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        /// <summary>
        /// Starts the consuming thread once, on first use of Ui; as a background thread it does not
        /// keep the test process alive.
        /// </summary>
        static Ui()
        {
            var thread = new Thread(() =>
            {
                // GetConsumingEnumerable blocks while the queue is empty, so the thread waits for
                // the next body.
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            // Windows Forms expects its windows on a single-threaded apartment thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static Task Start(Action body)
        {
            var task = new TaskCompletionSource<bool>();
            work.Add(() =>
            {
                try
                {
                    body();
                    task.SetResult(true);
                }
                catch (Exception ex)
                {
                    // Forms are closed before the task faults, so the next queued body starts
                    // without leftover windows.
                    CloseAll();
                    task.SetException(ex);
                }
            });
            return task.Task;
        }

        public static void Run(Action body)
        {
            try
            {
                // Wait returns false after 60 seconds, which fails the test with this message.
                Assert.True(Start(body).Wait(60000), "the UI thread did not finish");
            }
            catch (AggregateException ex)
            {
                // Rethrows the body's own exception with its original stack trace, instead of the
                // AggregateException wrapper.
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>Closes what a failed test left open, so the next test starts with no session.</summary>
        private static void CloseAll()
        {
            // Takes a copy, because closing forms changes OpenForms while it is being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Close();
            }
            var watch = Stopwatch.StartNew();
            // Waits at most five seconds, and only for viewer windows, to finish closing.
            while (Application.OpenForms.Cast<Form>().Any(f => f is MainWindow) && watch.ElapsedMilliseconds < 5000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Handles the UI thread's messages until the condition holds.</summary>
        public static void Pump(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // The condition is checked once more here, so running out of time fails the test.
            Assert.True(condition());
        }
    }
}
