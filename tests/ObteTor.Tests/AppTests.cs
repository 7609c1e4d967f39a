/*
 * Runs the app two ways and checks what it shows. Most tests start the emulator as a separate
 * process, feed it text commands on standard input and assert on all the text it prints. One test
 * launches App in-process through Device.Launch. A shared fixture starts TrainTimeWebService on a
 * free loopback port, and the emulator reaches it through --proxy. Some tests start their own
 * limited service or point at a port where nothing listens, to trigger the app's error messages.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;
using Xunit;

namespace ObteTor.Tests
{
    /// <summary>
    /// The jobs, run through the emulator as the README's start command runs it, with the service
    /// stand-in on a loopback port. One class: the tests run one at a time.
    /// </summary>
    public class AppTests : IClassFixture<AppTests.Service>
    {
        private readonly string service;

        public AppTests(Service fixture)
        {
            service = fixture.Url;
        }

        /// <summary>
        /// The service stand-in, started once for all the tests.
        /// </summary>
        public class Service : IDisposable
        {
            /// <summary>
            /// The field initializer runs before the constructor body, so StartService already
            /// receives the chosen URL.
            /// </summary>
            public readonly string Url = FreeUrl();
            private readonly Process process;

            public Service()
            {
                // Empty options start the service with its default settings, unlike the limited
                // one that sets --FreeQueries 0.
                process = StartService(Url, "");
            }

            public void Dispose()
            {
                // Because Start runs the command through exec, the shell is replaced by dotnet, so
                // this kills the service itself.
                process.Kill();
            }
        }

        private static string FreeUrl()
        {
            // Port 0 lets the operating system choose an unused port; the listener is stopped
            // again at once, so only the port number is kept.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        private static Process StartService(string url, string options)
        {
            Process process = Start("dotnet TrainTimeWebService.dll --urls " + url + options);
            // Blocks until the service prints its listening line, so no test runs before the
            // service accepts connections. If the service exits first, ReadLine yields null and
            // the Contains call throws.
            while (!process.StandardOutput.ReadLine().Contains("Now listening"))
            {
            }
            return process;
        }

        private static Process Start(string command)
        {
            // The shell splits the command string into arguments, and exec puts the program in the
            // shell's place. The base directory is the test output folder, so the relative .dll
            // names resolve there.
            var start = new ProcessStartInfo("sh", new[] { "-c", "exec " + command })
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            return Process.Start(start);
        }

        /// <summary>
        /// Feeds the commands to the emulator and returns all that it printed.
        /// </summary>
        private static string Emulate(string commands, string emulator)
        {
            Process process = Start(emulator);
            process.StandardInput.Write(commands);
            // Closing standard input gives the emulator end of input after the last command, which
            // ends its run.
            process.StandardInput.Close();
            // Output is read to the end before WaitForExit, so a full output pipe cannot block the
            // emulator while the test waits for it to exit.
            string screen = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return screen;
        }

        private string Emulate(string commands)
        {
            return Emulate(commands, "dotnet Emulator.dll --proxy " + service);
        }

        [Fact]
        public void StartShowsTheStationsAndTheAppBar()
        {
            // With no commands, input ends right after the launch screen, and the app closes
            // normally.
            string screen = Emulate("");
            Assert.Contains("App: Launching\n== MainPage ==\n*车站查询* | 车次查询 | 查询结果 | 车次详情\nStartStation: 上海\nArriveStation: 北京\n[交换]\n[查询]\nAppBar: [好评] [关于]\n", screen);
            Assert.EndsWith("App: Closing\n", screen);
        }

        [Fact]
        public void WithoutNetworkTheAppSaysSoAndCloses()
        {
            // unshare -n runs the emulator in a network namespace without network, and without
            // --proxy. The app reports this and is closed without its Closing event.
            string screen = Emulate("tap button1\n", "unshare -n dotnet Emulator.dll");
            Assert.Contains("MessageBox: 无可用网络，请先打开网络\n", screen);
            Assert.EndsWith("(the app is closed)\n", screen);
            Assert.DoesNotContain("App: Closing", screen);
        }

        [Fact]
        public void SwapExchangesTheStationsAndRefusesAnEmptyOne()
        {
            // The first swap exchanges the default stations. Clearing ArriveStation with a
            // text-less type command then makes the second swap refuse, leaving 北京 and an empty
            // arrival.
            string screen = Emulate("tap button1\ntype ArriveStation\ntap button1\n");
            Assert.Contains("StartStation: 北京\nArriveStation: 上海\n", screen);
            Assert.Contains("MessageBox: 到达站点不能为空\n== MainPage ==\n*车站查询* | 车次查询 | 查询结果 | 车次详情\nStartStation: 北京\nArriveStation: \n", screen);
        }

        [Fact]
        public void BackAsksBeforeTheAppCloses()
        {
            // Back then cancel stays on MainPage; back then ok closes the app, so the trailing tap
            // prints nothing.
            string screen = Emulate("back\ncancel\nback\nok\ntap button1\n");
            string question = "MessageBox 提示: 确定要退出吗 [ok/cancel]\n";
            Assert.Contains(question + "== MainPage ==", screen);
            Assert.EndsWith(question + "App: Closing\n(the app is closed)\n", screen);
        }

        [Fact]
        public void StartKeyAndMarketplaceDeactivateAndBackActivates()
        {
            string screen = Emulate("start\nback\ntap 好评\nback\n");
            string returned = "App: Deactivated\n(the app is in the background)\nApp: Activated\n== MainPage ==";
            Assert.Contains("AppBar: [好评] [关于]\n" + returned, screen);
            Assert.Contains("MarketplaceDetailTask: Applications\n" + returned, screen);
        }

        [Fact]
        public void AboutPageOpensTasksAndGoesBack()
        {
            string screen = Emulate("type StartStation 杭州\ntap 关于\ntap button4\nback\ntap ShareThis\nback\ntap csmmmooo\nback\ntap back\n");
            Assert.Contains("== About ==\n[推荐给朋友]\n", screen);
            Assert.Contains("WebBrowserTask: http://www.facebook.com/pages/RALTADOR/27647920465\nApp: Deactivated\n", screen);
            Assert.Contains("EmailComposeTask: To= Subject=推荐：指南针软件 Body=Hi!", screen);
            Assert.Contains("EmailComposeTask: To=cs@raltador.example Subject= Body=\n", screen);
            Assert.EndsWith("[返回]\n== MainPage ==\n*车站查询* | 车次查询 | 查询结果 | 车次详情\nStartStation: 杭州\nArriveStation: 北京\n[交换]\n[查询]\nAppBar: [好评] [关于]\nApp: Closing\n", screen);
        }

        [Fact]
        public void CloseProBarHidesTheSearchProgressOnceTheViewModelHasLoaded()
        {
            // The thread's synchronization context is saved and restored after the in-process run,
            // so what Device.Launch sets up does not stay on this thread.
            SynchronizationContext context = SynchronizationContext.Current;
            Device.Launch(() => new App());
            var page = (MainPage)((ContentControl)Application.Current.RootVisual).Content;
            var progress = (ProgressBar)page.FindName("ProBarVisible");
            // The bar is made visible first, so the assertion shows that CloseProBar collapsed it.
            progress.Visibility = Visibility.Visible;
            page.CloseProBar();
            SynchronizationContext.SetSynchronizationContext(context);
            Assert.Equal(Visibility.Collapsed, progress.Visibility);
        }

        [Fact]
        public void SearchShowsTheTrainsBetweenTheStations()
        {
            string screen = Emulate("tap button2\n");
            Assert.Contains("车站查询 | 车次查询 | *查询结果* | 车次详情\n0: G2 上海 09:00 北京 14:48 1318 05:48\n1: T110 上海 19:30 北京 08:40 1463 13:10\n2: K1\\K4 上海 17:20 北京 09:30 1480 16:10\nAppBar", screen);
        }

        [Fact]
        public void SearchReportsEmptyStationsAndNoTrain()
        {
            // After the swap, searching 北京 to 上海 finds no train. Clearing StartStation then makes
            // the next search report the empty start.
            string screen = Emulate("tap button1\ntap button2\ntype StartStation\ntap button2\n");
            Assert.Contains("MessageBox: 查询的数据不存在!\n== MainPage ==\n*车站查询*", screen);
            Assert.Contains("MessageBox: 起始站点不能为空\n", screen);
        }

        [Fact]
        public void SearchReportsTheUsedUpQuotaAndAnUnreachableService()
        {
            string url = FreeUrl();
            // FreeQueries 0 leaves no free queries, so the first search already hits the quota
            // message.
            Process limited = StartService(url, " --FreeQueries 0");
            string screen = Emulate("tap button2\n", "dotnet Emulator.dll --proxy " + url);
            limited.Kill();
            Assert.Contains("MessageBox: 免费用户24小时内访问超过规定数量!\n== MainPage ==\n*车站查询*", screen);
            // A fresh FreeUrl port has nothing listening on it, so the request fails and the app
            // reports an unreachable network.
            screen = Emulate("tap button2\n", "dotnet Emulator.dll --proxy " + FreeUrl());
            Assert.Contains("MessageBox: 无网络或网络出错！\n", screen);
        }

        [Fact]
        public void TrainNumberLookupShowsItsStopsUpperCased()
        {
            // Selects pivot item 1, the train-number page, and types the number in lower case; the
            // result shows it as T110.
            string screen = Emulate("pick MainPivot 1\ntype txtTrainNo t110\ntap checkButton\n");
            Assert.Contains("*车次详情*\nT110\n0: 上海 T110 - 19:30 0\n1: 苏州  20:15 20:18 84\n", screen);
        }

        [Fact]
        public void TrainNumberLookupReportsUnknownAndEmptyNumbers()
        {
            // Z9 is not known to the service; the text-less type then clears the field, giving the
            // empty-number message.
            string screen = Emulate("pick MainPivot 1\ntype txtTrainNo Z9\ntap checkButton\ntype txtTrainNo\ntap checkButton\n");
            Assert.Contains("MessageBox: 查询数据不存在！\n== MainPage ==\n车站查询 | *车次查询*", screen);
            Assert.Contains("MessageBox: 车次号不能为空！\n", screen);
        }

        [Fact]
        public void PickingARowLooksUpItsFirstCode()
        {
            // Row 2 is K1\K4; the details page shows that row's stops, with K1 at 上海 and K4 at 济南.
            string screen = Emulate("tap button2\npick ThreeListBox 2\n");
            Assert.Contains("*车次详情*\nK1\\K4\n0: 上海 K1 - 17:20 0\n1: 南京  20:40 20:52 305\n2: 济南 K4 04:10 04:25 950\n", screen);
        }
    }
}
