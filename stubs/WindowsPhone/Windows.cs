// Stand-in for the Silverlight for Windows Phone runtime (System.Windows): the application, the
// element base, message boxes, the dispatcher, colours and navigation arguments that the app uses.
// Nothing is rendered; Microsoft.Phone.Device runs it and the emulator prints it as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using Microsoft.Phone;

namespace System.Windows
{
    /// <summary>
    /// The Silverlight application: one per process, reached through Current.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public FrameworkElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        /// <summary>
        /// Builds the XAML resource named by the uri ("/Assembly;component/Name.xaml") onto the
        /// component, as the code generated from each XAML file asks.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string name = resourceLocator.OriginalString;
            name = name.Substring(name.IndexOf(";component/") + ";component/".Length);
            Xaml.Fill(component, Xaml.Read(component.GetType().Assembly, name), component);
        }

        /// <summary>
        /// Raises UnhandledException; true when a handler marked it handled.
        /// </summary>
        internal bool RaiseUnhandled()
        {
            var e = new ApplicationUnhandledExceptionEventArgs();
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    /// <summary>
    /// Resources by key; a key that is not here is looked up in the phone's theme.
    /// </summary>
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : Xaml.Theme[key]; }
            set { base[key] = value; }
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An element of a page: its name, visibility, data context (inherited from its parent),
    /// resources, Loaded event and the {Binding} paths that the XAML gave it.
    /// </summary>
    public class FrameworkElement
    {
        private object dataContext;
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        internal readonly Dictionary<string, string> Bindings = new Dictionary<string, string>();

        public string Name { get; set; }

        public Visibility Visibility { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set { dataContext = value; }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return Names.TryGetValue(name, out object element) ? element : null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Reads each bound property's path from the data context into the property.
        /// </summary>
        internal void UpdateBindings()
        {
            foreach (KeyValuePair<string, string> binding in Bindings)
            {
                object source = DataContext;
                object value = source?.GetType().GetProperty(binding.Value)?.GetValue(source);
                GetType().GetProperty(binding.Key).SetValue(this, value);
            }
        }
    }

    /// <summary>
    /// A row template: its XAML is built anew for each row.
    /// </summary>
    public class DataTemplate
    {
        internal Xml.Linq.XElement Content;

        public FrameworkElement LoadContent()
        {
            return (FrameworkElement)Xaml.Build(Content, null);
        }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel
    }

    /// <summary>
    /// Prints the message; with OKCancel the next input line, ok or cancel, is the answer.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Device.Out.WriteLine("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Device.Out.WriteLine("MessageBox " + caption + ": " + messageBoxText + (button == MessageBoxButton.OKCancel ? " [ok/cancel]" : ""));
            if (button == MessageBoxButton.OK)
            {
                return MessageBoxResult.OK;
            }
            return Device.In.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// Queues work on the phone's one UI thread.
    /// </summary>
    public class Dispatcher
    {
        public void BeginInvoke(Action a)
        {
            Device.Ui.Post(state => a(), null);
        }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>
    /// The page's way to its frame.
    /// </summary>
    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            frame.Navigate(source);
            return true;
        }

        /// <summary>
        /// Throws when the back stack is empty, as on the phone.
        /// </summary>
        public void GoBack()
        {
            frame.GoBack();
        }
    }
}
