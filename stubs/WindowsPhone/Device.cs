// Stand-in for the phone device: its one UI thread, its hardware keys (Back, Start) and the host
// that launches, deactivates, activates and closes the app. It prints what the phone would show
// outside the app's pages: message boxes, launched tasks, lifecycle events and why the app closed.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public static class Device
    {
        public static TextReader In = Console.In;
        public static TextWriter Out = Console.Out;
        internal static readonly UiThread Ui = new UiThread();

        /// <summary>
        /// False once the app has closed.
        /// </summary>
        public static bool Running { get; private set; }

        /// <summary>
        /// True while another program (Start, a task) is on the screen.
        /// </summary>
        public static bool Deactivated { get; private set; }

        /// <summary>
        /// Runs the input on the UI thread, then all that it leads to, until the app is idle. An
        /// exception that escapes raises Application.UnhandledException; unhandled, it closes the
        /// app.
        /// </summary>
        public static void Run(Action input)
        {
            SynchronizationContext.SetSynchronizationContext(Ui);
            Ui.Post(state => input(), null);
            while (Running && Ui.Next(out Action work))
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    if (Application.Current?.RaiseUnhandled() != true)
                    {
                        Out.WriteLine("The app was closed by an unhandled " + ex.GetType().Name + ": " + ex.Message);
                        Running = false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the app, raises Launching and navigates to the manifest's start page.
        /// </summary>
        public static void Launch(Func<Application> createApp)
        {
            Running = true;
            Run(() =>
            {
                createApp();
                PhoneApplicationService.Current.Raise(new LaunchingEventArgs());
                XElement manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
                string startPage = manifest.Element("App").Element("Tasks").Element("DefaultTask").Attribute("NavigationPage").Value;
                PhoneApplicationFrame.Root.Navigate(new Uri(startPage, UriKind.Relative));
            });
        }

        /// <summary>
        /// The Back key: returns to a deactivated app (Activated), or raises the page's
        /// BackKeyPress and, not cancelled, goes back or on the first page closes the app.
        /// </summary>
        public static void Back()
        {
            PhoneApplicationFrame frame = PhoneApplicationFrame.Root;
            if (Deactivated)
            {
                Deactivated = false;
                PhoneApplicationService.Current.Raise(new ActivatedEventArgs());
                frame.Show(frame.Page);
            }
            else if (!frame.Page.RaiseBackKeyPress())
            {
                if (frame.CanGoBack)
                {
                    frame.GoBack();
                }
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// The Start key: the app is deactivated.
        /// </summary>
        public static void Start()
        {
            if (!Deactivated)
            {
                Deactivated = true;
                PhoneApplicationService.Current.Raise(new DeactivatedEventArgs());
            }
        }

        public static void Close()
        {
            PhoneApplicationService.Current.Raise(new ClosingEventArgs());
            Running = false;
        }

        /// <summary>
        /// A launcher opens: it is printed, and the app is deactivated as by Start.
        /// </summary>
        internal static void Open(string task)
        {
            Out.WriteLine(task);
            Start();
        }
    }

    /// <summary>
    /// The UI thread's queue; it counts the asynchronous operations (such as WebClient's) that
    /// will post to it, so that the device waits for them.
    /// </summary>
    internal sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int pending;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref pending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pending);
        }

        /// <summary>
        /// The next work item; false when there is none and no operation is outstanding.
        /// </summary>
        internal bool Next(out Action work)
        {
            while (!queue.TryTake(out work, 10))
            {
                if (Volatile.Read(ref pending) == 0)
                {
                    return queue.TryTake(out work);
                }
            }
            return true;
        }
    }
}
