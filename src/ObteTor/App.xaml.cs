/*
 * Bootstraps the phone application. It hooks unhandled-exception and navigation-failure handlers
 * that only break into a debugger when one is attached. It builds the root frame once and makes it
 * the root visual on its first navigation. It exposes one lazily created MainViewModel shared by
 * all pages. On activation with nothing loaded yet, it runs both view-model loaders with no data
 * so pages still receive their completion events.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace ObteTor
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for ViewModel; it stays null until the first read of that property.
        /// </summary>
        private static MainViewModel viewModel = null;
        /// <summary>
        /// 应用程序共享的 ViewModel。
        /// </summary>
        /// <returns>MainViewModel 的一个实例。</returns>
        public static MainViewModel ViewModel
        {
            get
            {
                // 延迟创建 view model 以减少启动时间。
                if (viewModel == null)
                    viewModel = new MainViewModel();

                // Every later read returns this same instance, so every page that subscribes to
                // its events or binds to its lists shares one search state.
                return viewModel;
            }
        }

        /// <summary>
        /// 提供对电话应用程序的根框架的容易访问。
        /// </summary>
        /// <returns>电话应用程序的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// The exception handler is attached first, before the XAML and phone frame set-up below
        /// run.
        /// </summary>
        public App()
        {
            // 全局处理未捕获的异常。
            UnhandledException += Application_UnhandledException;

            // 执行特定于 XAML 的框架所需的初始化
            InitializeComponent();

            // Phone-特定的初始化
            InitializePhoneApplication();
            
            // 显示当前的图形分析 (仅当调试)。
            if (Debugger.IsAttached)
            {
                // 显示当前帧速率counters.
                Current.Host.Settings.EnableFrameRateCounter = true;

                // 调试时禁用空闲检测。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // 可以执行自定义代码的启动事件、启动或重新激活
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 激活代码可以执行自定义的时间
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // When data was never loaded, passing null makes both loaders skip parsing. They mark
            // data as loaded and raise OnLoadComplated and OnDetailLoadComplated, so pages see empty
            // lists and a finished state.
            if (!App.ViewModel.IsDataLoaded)
            {
                // Both loaders queue their events on the dispatcher, so page handlers run only
                // after Application_Activated has returned.
                App.ViewModel.LoadData(null);
                App.ViewModel.LoadDataDetail(null);
            }
        }

        // 代码没有激活可以执行自定义的时间
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 正在关闭时的代码可以执行自定义的时间
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // RootFrame 引发 NavigationFailed。 例外情况
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Without a debugger attached this handler does nothing, and e.Handled is left unset.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        // 未捕获的异常
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Works like the navigation handler: it breaks into the debugger when one is attached,
            // and e.Handled is left unset.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        #region Phone 的应用程序的初始化

        // 初始化是已完成，则为 true
        private bool phoneApplicationInitialized = false;

        // 请不要添加此方法的任何附加代码
        private void InitializePhoneApplication()
        {
            // The flag makes a repeated call a no-op, so only one frame and one set of frame
            // handlers ever exist.
            if (phoneApplicationInitialized)
                return;
            RootFrame = new PhoneApplicationFrame();
            // The frame is not shown yet; the rest of the set-up waits for its first Navigated
            // event.
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        // 请不要添加此方法的任何附加代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉效果可以呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 移除这个事件侦听器，因为它现在不再是必需的
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
