// Stand-in for the Windows Phone SDK (Microsoft.Phone): the frame and its pages, the pivot, the
// application service and its lifecycle, the app bar and the launchers that the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// The app's root frame: shows one page, keeps the pages behind it and goes back to them.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        internal static PhoneApplicationFrame Root;
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService service;

        public PhoneApplicationFrame()
        {
            Root = this;
            service = new NavigationService(this);
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)Content; }
        }

        internal bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// Creates the page of the XAML file that the uri names; a failure raises NavigationFailed
        /// and, left unhandled, goes on.
        /// </summary>
        internal void Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = (PhoneApplicationPage)Xaml.Create(source.OriginalString.TrimStart('/'));
            }
            catch (Exception)
            {
                var e = new NavigationFailedEventArgs();
                NavigationFailed?.Invoke(this, e);
                if (!e.Handled)
                {
                    throw;
                }
                return;
            }
            if (Content != null)
            {
                backStack.Push(Page);
            }
            Show(page);
        }

        internal void GoBack()
        {
            if (backStack.Count == 0)
            {
                throw new InvalidOperationException("The back stack is empty.");
            }
            Show(backStack.Pop());
        }

        /// <summary>
        /// Navigates to the page: it gets its NavigationService, then Loaded.
        /// </summary>
        internal void Show(PhoneApplicationPage page)
        {
            Content = page;
            page.NavigationService = service;
            Navigated?.Invoke(this, new NavigationEventArgs());
            page.RaiseLoaded();
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }

        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        /// <summary>
        /// Raises BackKeyPress; true when a handler cancelled it.
        /// </summary>
        internal bool RaiseBackKeyPress()
        {
            var e = new CancelEventArgs();
            BackKeyPress?.Invoke(this, e);
            return e.Cancel;
        }
    }

    /// <summary>
    /// Tabs of PivotItems; the first is shown until another is selected.
    /// </summary>
    public class Pivot : Selector
    {
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The app's lifecycle, raised by the device.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Prints the lifecycle event and raises it.
        /// </summary>
        internal void Raise(EventArgs e)
        {
            Device.Out.WriteLine("App: " + e.GetType().Name.Replace("EventArgs", ""));
            switch (e)
            {
                case LaunchingEventArgs launching:
                    Launching?.Invoke(this, launching);
                    break;
                case ActivatedEventArgs activated:
                    Activated?.Invoke(this, activated);
                    break;
                case DeactivatedEventArgs deactivated:
                    Deactivated?.Invoke(this, deactivated);
                    break;
                case ClosingEventArgs closing:
                    Closing?.Invoke(this, closing);
                    break;
            }
        }
    }

    public enum ApplicationBarMode
    {
        Default,
        Minimized
    }

    public class ApplicationBar
    {
        public ApplicationBarMode Mode { get; set; }

        public Color BackgroundColor { get; set; }

        public IList Buttons { get; } = new List<ApplicationBarIconButton>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// Opens a mail draft; the device prints it and the app is deactivated.
    /// </summary>
    public class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Device.Open("EmailComposeTask: To=" + To + " Subject=" + Subject + " Body=" + Body);
        }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Device.Open("WebBrowserTask: " + URL);
        }
    }

    public enum MarketplaceContentType
    {
        Applications
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Device.Open("MarketplaceDetailTask: " + ContentType);
        }
    }
}
