/*
 * Runs a train lookup page that queries trains between two stations and shows one train's details
 * by its code. Each request goes to the shared App.ViewModel, and the page reacts to the events
 * the view model raises. The constructor checks the network first, and only then binds the view
 * model, hooks Loaded and builds the application bar. Query buttons show a progress bar, start a
 * view-model read, switch the pivot and attach handlers. Those handlers hide the bar on
 * completion, or return to an input pivot item with a message on network, quota or empty-result
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Net.NetworkInformation;
using Microsoft.Phone.Tasks;

namespace ObteTor
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            InitializeComponent();

            // Without a network the page skips binding, the Loaded hook and the application bar,
            // shows a message and tries to go back.
            if (judgeNetOrNo())
            {
                // Both progress bars start hidden, and each is shown only by its own query button.
                ProBarVisible.Visibility = Visibility.Collapsed;
                ProBarVisible1.Visibility = Visibility.Collapsed;
                this.DataContext = App.ViewModel ;
                this.Loaded += new RoutedEventHandler(MainPage_Loaded);

                // The train detail canvas stays hidden until a train code is queried or picked
                // from the result list.
                TrainCanvas.Visibility = Visibility.Collapsed;
                iniAppBar();
            }
            else
            {
                MessageBox.Show("无可用网络，请先打开网络");
                this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// 判断设备是否联网
        /// </summary>
        /// <returns></returns>
        public Boolean judgeNetOrNo()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// When wired to the back key, this asks for confirmation: OK lets the back navigation go
        /// ahead and any other result cancels it.
        /// </summary>
        private void MainPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("确定要退出吗", "提示", MessageBoxButton.OKCancel);
            if (result.Equals(MessageBoxResult.OK))//为确定
            {
                e.Cancel = false;
            }
            else            //则为取消的
            {
                e.Cancel = true;
            } 

        }


        #region 图标、菜单选项

        //初始化导航菜单栏
        private void iniAppBar()
        {
            // Assigning a new bar replaces any bar already on the page, so the buttons below are
            // added to a fresh, empty bar.
            this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            this.ApplicationBar.Mode = Microsoft.Phone.Shell.ApplicationBarMode.Minimized;
            this.ApplicationBar.BackgroundColor = Color.FromArgb(255, 66, 93, 156);

            // The theme resource picks the icon variant: Collapsed selects the plain icons, and
            // any other value selects the ".rest" icons.
            Visibility visibility = (Visibility)this.Resources["PhoneLightThemeVisibility"];
            ApplicationBarIconButton appbarbtn_fav = new ApplicationBarIconButton();
            if (visibility == Visibility.Collapsed)
            {
                appbarbtn_fav.IconUri = new Uri("Images/appbar.favs.png", UriKind.Relative);
            }
            else
            {
                appbarbtn_fav.IconUri = new Uri("Images/appbar.favs.rest.png", UriKind.Relative);
            }
            appbarbtn_fav.Text = "好评";
            appbarbtn_fav.Click += (sender, e) =>
            {
                // Only the content type is set, so the task gets no explicit application
                // identifier here.
                MarketplaceDetailTask market = new MarketplaceDetailTask();
                market.ContentType = MarketplaceContentType.Applications;
                market.Show();
            };

            ApplicationBarIconButton appbarbtn_help = new ApplicationBarIconButton();
            if (visibility == Visibility.Collapsed)
            {
                appbarbtn_help.IconUri = new Uri("Images/appbar.questionmark.png", UriKind.Relative);
            }
            else
            {
                appbarbtn_help.IconUri = new Uri("Images/appbar.questionmark.rest.png", UriKind.Relative);
            }
            appbarbtn_help.Text = "关于";
            appbarbtn_help.Click += (sender, e) => { this.NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative)); };
            // Buttons appear in the order added, with the review button first and About second.
            this.ApplicationBar.Buttons.Add(appbarbtn_fav);
            this.ApplicationBar.Buttons.Add(appbarbtn_help);

        }
        #endregion

        //加载后数据处理方法
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is raised again each time the page comes back; the defaults are set only the
            // first time, so the stations that the user entered stay.
            this.Loaded -= MainPage_Loaded;
            StartStation.Text = "上海";
            ArriveStation.Text = "北京";

            // The startup queries run only once per view model.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData(null);
                App.ViewModel.LoadDataDetail(null);
            }

        }

        /// <summary>
        /// Starts a query between the two entered stations once both are non-empty, and otherwise
        /// shows which field is missing.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar is shown only when a query runs, as only a query raises
            // OnLoadComplated to hide it again.
            if (StartStation.Text != null && StartStation.Text != "")
            {
                if (ArriveStation.Text != null && ArriveStation.Text != "")
                {
                    ProBarVisible.Visibility = Visibility.Visible;//位置1查询进度条
                    // The start station is passed first and the arrival station second, matching
                    // the field order on the page.
                    App.ViewModel.ReadXmlDate(StartStation.Text, ArriveStation.Text);
                    MainPivot.SelectedItem = ResultPivotItem;
                }
                else
                {
                    MessageBox.Show("到达站点不能为空");
                }
            }
            else
            {
                MessageBox.Show("起始站点不能为空");
            }

            // Removing before adding keeps exactly one subscription to each named handler, however
            // many times the button is pressed.
            App.ViewModel.OnLoadComplated -= ViewModel_OnLoadComplated;
            // These handlers are attached even when validation failed, so a later query still
            // reports completion and errors.
            App.ViewModel.OnLoadComplated += ViewModel_OnLoadComplated;
            App.ViewModel.NetWorry -= ViewModel_NetWorry;
            App.ViewModel.NetWorry += ViewModel_NetWorry;
            App.ViewModel.OnQuotaExceeded -= ViewModel_OnQuotaExceeded;
            App.ViewModel.OnQuotaExceeded += ViewModel_OnQuotaExceeded;
            App.ViewModel.OnNoTrain -= ViewModel_OnNoTrain;
            App.ViewModel.OnNoTrain += ViewModel_OnNoTrain;
        }

        /// <summary>
        /// Hides only the station query bar, and leaves the train-code bar alone.
        /// </summary>
        private void ViewModel_OnLoadComplated(object sender, RoutedEventArgs e)
        {
            ProBarVisible.Visibility = Visibility.Collapsed;//位置2查询进度条
        }

        /// <summary>
        /// Network errors send the user back to the station input item so they can retry.
        /// </summary>
        private void ViewModel_NetWorry(object sender, RoutedEventArgs e)
        {
            MainPivot.SelectedItem = StationPivotItem;
            MessageBox.Show("无网络或网络出错！");
        }

        private void ViewModel_OnQuotaExceeded(object sender, RoutedEventArgs e)
        {
            // Quota errors return to the same station input item as network errors, with a
            // different message.
            MainPivot.SelectedItem = StationPivotItem;
            MessageBox.Show("免费用户24小时内访问超过规定数量!");
        }

        private void ViewModel_OnNoTrain(object sender, RoutedEventArgs e)
        { 
            // An empty result also returns to station input rather than leaving an empty result
            // page.
            MainPivot.SelectedItem = StationPivotItem;
            MessageBox.Show("查询的数据不存在!");
        }

        /// <summary>
        /// Hides the station query bar only when the view model reports its data loaded, and
        /// otherwise leaves it as it is.
        /// </summary>
        public void CloseProBar()
        {
            if (App.ViewModel.IsDataLoaded)
            {
                ProBarVisible.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Swaps the start and arrival stations only when both are filled in; otherwise it names
        /// the empty field and changes nothing.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (StartStation.Text != null && StartStation.Text != "")
            {
                if (ArriveStation.Text != null && ArriveStation.Text != "")
                {
                    string textTemp = StartStation.Text;
                    StartStation.Text = ArriveStation.Text;
                    ArriveStation.Text = textTemp;
                }
                else
                {
                    MessageBox.Show("到达站点不能为空");
                }
            }
            else
            {
                MessageBox.Show("出发站点不能为空");
            }
        }


        /// <summary>
        /// Looks up one train by its code; any exception thrown inside is caught and ignored, so a
        /// failed lookup leaves the page as it was at that point.
        /// </summary>
        private void checkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (txtTrainNo.Text != null && txtTrainNo.Text != "")
                {
                    ProBarVisible1.Visibility = Visibility.Visible;//位置3查询进度条
                    // The code is upper-cased before the read, so "g7" is queried as "G7", and the
                    // header below shows the same form.
                    App.ViewModel.ReadXmlDetailDate(txtTrainNo.Text.ToUpper());
                    App.ViewModel.OnDetailLoadComplated -= ViewModel_OnDetailLoadComplated;
                    App.ViewModel.OnDetailLoadComplated += ViewModel_OnDetailLoadComplated;

                    TrainCanvas.Visibility = Visibility.Visible;
                    MainPivot.SelectedItem = DetailPivotItem;
                    tbTrainNo.Text = txtTrainNo.Text.ToUpper();
                }
                else
                {
                    MessageBox.Show("车次号不能为空！");
                }

                // The not-found handler is attached even for empty input, again removed first so
                // at most one copy from this page is attached.
                App.ViewModel.OnDetailNotFound -= ViewModel_OnDetailNotFound;
                App.ViewModel.OnDetailNotFound += ViewModel_OnDetailNotFound;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides only the train-code bar, paired with the bar shown when the lookup starts.
        /// </summary>
        void ViewModel_OnDetailLoadComplated(object sender, RoutedEventArgs e)
        {
            ProBarVisible1.Visibility = Visibility.Collapsed;//位置4查询进度条
        }

        /// <summary>
        /// Undoes what the lookup showed: the detail canvas is hidden and the pivot returns to
        /// train-code input.
        /// </summary>
        void ViewModel_OnDetailNotFound(object sender, RoutedEventArgs e)
        {
            TrainCanvas.Visibility = Visibility.Collapsed;
            MainPivot.SelectedItem = TrainCodePivotItem;
            MessageBox.Show("查询数据不存在！");
        }

        /// <summary>
        /// Opens the details of a train picked from the station query results.
        /// </summary>
        private void ThreeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ThreeListBox.SelectedItem as ItemViewModel;

            if (item != null)
            {
                try
                {
                    // A copy of the code is cut below, so the list item keeps its full value.
                    String trainCodeTemp = item.TrainCode;

                    if (item.TrainCode != null && item.TrainCode != "")
                    {
                        TrainCanvas.Visibility = Visibility.Visible;

                        // Only the part before the first backslash is queried, so a code "K1\K2"
                        // is read as "K1".
                        if (trainCodeTemp.Contains("\\"))
                        {
                            trainCodeTemp = trainCodeTemp.Substring(0, trainCodeTemp.IndexOf("\\"));
                        }

                        App.ViewModel.ReadXmlDetailDate(trainCodeTemp);
                        // This hides progressBar1, a different bar from the two that the query
                        // buttons toggle.
                        progressBar1.Visibility = Visibility.Collapsed;
                       
                        // The header keeps the full listed code, including any part after a
                        // backslash.
                        tbTrainNo.Text = item.TrainCode;
                        MainPivot.SelectedItem = DetailPivotItem;
                        
                    }
                }
                catch
                {
                }

            }
        }


    }
}
