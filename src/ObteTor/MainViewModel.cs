/*
 * Queries an online train timetable service and turns its XML replies into bindable lists. A
 * search by station pair fills Items, and a lookup by train code fills ItemsDetail. Each Read
 * method clears its list, starts an asynchronous download and records its WebClient.
 * Client_DownloadStringCompleted parses the reply and routes it to LoadData or LoadDataDetail
 * according to which recorded client sent it. The loaders add rows, stop at the service's sentinel
 * texts, set IsDataLoaded and queue completion or status events on the UI dispatcher, while any
 * exception on the reply path raises NetWorry instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Net;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Windows.Threading;


namespace ObteTor
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These hold the arguments of the latest queries and are set when each request starts;
        /// TrainCode is also used to build the detail URL.
        /// </summary>
        public string startStation, arriveStation, TrainCode;
        public MainViewModel()
        {
            // Both lists are created once and only cleared afterwards, since Items and ItemsDetail
            // have private setters without change notification and bindings keep the first
            // instance.
            this.Items = new ObservableCollection<ItemViewModel>();
            this.ItemsDetail = new ObservableCollection<ItemDetailModel>();
        }
        /// <summary>
        /// 无可用网络
        /// </summary>
        public event RoutedEventHandler NetWorry;
        /// <summary>
        /// 班次加载完成
        /// </summary>
        public event RoutedEventHandler OnLoadComplated;
        /// <summary>
        /// 车次详情加载完成
        /// </summary>
        public event RoutedEventHandler OnDetailLoadComplated;
        /// <summary>
        /// 超过访问次数
        /// </summary>
        public event RoutedEventHandler OnQuotaExceeded;
        /// <summary>
        /// 车次详情未找到
        /// </summary>
        public event RoutedEventHandler OnDetailNotFound;
        /// <summary>
        /// 班次无车
        /// </summary>
        public event RoutedEventHandler OnNoTrain;

        /// <summary>
        /// 每次点击搜索列表
        /// </summary>
        public ObservableCollection<ItemViewModel> Items { get; private set; }
        public ObservableCollection<ItemDetailModel> ItemsDetail { get; private set; }
        private string _sampleProperty = "示例运行时属性值";
        /// <summary>
        /// The clients of the latest station-pair search and of the latest train-code lookup. The
        /// completion handler parses a reply by the client that it came from, and drops the reply
        /// of an older query, so overlapping queries neither swap parsers nor mix their rows.
        /// </summary>
        private WebClient itemsClient, detailClient;
        /// <summary>
        /// 示例 ViewModel 属性；该属性用于在 Debug 模式下在页内显示模型绑定。
        /// </summary>
        /// <returns></returns>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                if (value != _sampleProperty)
                {
                    _sampleProperty = value;
                    NotifyPropertyChanged("SampleProperty");
                }
            }
        }

        /// <summary>
        /// 数据是否已加载
        /// </summary>
        public bool IsDataLoaded
        {
            // Either loader sets this to true, even when it received no data; nothing here sets it
            // back to false.
            get;
            private set;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 按出发站和终点站查询班次
        /// </summary>
        public void ReadXmlDate(string start,string arrive)
        {
            // The list is cleared before the request, and the reply of an older search is dropped,
            // so it only ever holds rows from the current station pair.
            this.Items.Clear();
            startStation = start;
            arriveStation = arrive;

            WebClient client = new WebClient();
            string url = "http://www.webxml.com.cn/WebServices/TrainTimeWebService.asmx/getStationAndTimeByStationName?StartStation="+start+"&ArriveStation="+arrive+"&UserID=";
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Client_DownloadStringCompleted);
            client.DownloadStringAsync(new Uri(url));
            // Worked case: search A, then search B before A answers; itemsClient now points to B's
            // client, so A's reply matches neither field in the handler and only B's rows reach
            // Items.
            itemsClient = client;
        }
        /// <summary>
        /// 按车次查询详情
        /// </summary>
        public void ReadXmlDetailDate(string code)
        {
            // The try covers only setting up the request: if the Uri constructor rejects the
            // string, the exception text is shown in a message box, while reply errors go to
            // NetWorry.
            try
            {
                this.ItemsDetail.Clear();
                TrainCode = code;

                WebClient client = new WebClient();
                string url = "http://www.webxml.com.cn/WebServices/TrainTimeWebService.asmx/getDetailInfoByTrainCode?TrainCode=" + TrainCode + "&UserID=";
                client.DownloadStringAsync(new Uri(url));
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(Client_DownloadStringCompleted);
                // Recorded so the completion handler sends this reply to LoadDataDetail; a newer
                // lookup replaces it.
                detailClient = client;
            }
            catch (Exception er)
            {
                MessageBox.Show(er.ToString());
            }
        }
        void Client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // Reading Result throws when the download failed or was cancelled, so network
                // errors reach the catch below rather than this test.
                if(e.Result != null)
                {
                    XmlReader reader = XmlReader.Create(new System.IO.StringReader(e.Result)); //除去xml声明   
                    XElement elm = XElement.Load(reader);

                    // A reply that is not well-formed XML throws here and also ends in NetWorry.
                    var loadedData = XDocument.Load(new System.IO.StringReader(e.Result));

                    // This is a reference comparison: a reply from a client that is no longer the
                    // latest of either kind is parsed and then ignored.
                    if (sender == itemsClient)
                    {
                        LoadData(loadedData);
                    }
                    else if (sender == detailClient)
                    {
                        LoadDataDetail(loadedData);
                    }
                }
            }
            catch
            {
                // NetWorry is queued on the UI dispatcher with null args. It also covers a reply
                // that lacks an element a loader reads, and rows added before that point stay in
                // the list.
                Deployment.Current.Dispatcher.BeginInvoke(()=> {
                    if (NetWorry != null)
                    {
                        NetWorry(this, null);
                    }
                });
            }
        }
        /// <summary>
        /// Appends rows without clearing Items, so ReadXmlDate's Clear is what keeps old results
        /// out; a null document adds nothing but still completes.
        /// </summary>
        public void LoadData(XDocument loadedData)
        {
            
            if (loadedData != null)
            {
                foreach (XElement key in loadedData.Descendants("TimeTable"))
                {
                    string code = key.Element("TrainCode").Value;
                    // A row with this code marks an empty result: earlier rows stay and the loop
                    // ends, and OnNoTrain is queued ahead of OnLoadComplated so pages see it
                    // first.
                    if (code == "----")
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                            if (OnNoTrain != null)
                            {
                                OnNoTrain(this, null);
                            }
                        });
                        break;
                    }

                    string firstStation = key.Element("FirstStation").Value;
                    // An over-quota reply puts the service's message in FirstStation; the same
                    // stop-and-notify pattern then applies, with OnQuotaExceeded.
                    if(firstStation == "免费用户24小时内访问超过规定数量")
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                            if (OnQuotaExceeded != null)
                            {
                                OnQuotaExceeded(this, null);
                            }
                        });
                        break;
                    }
                    // Element returns null for a missing child, so .Value throws and, through the
                    // handler's catch, the whole reply ends in NetWorry.
                    var trainCode = key.Element("TrainCode").Value;
                    var startStation = key.Element("StartStation").Value;
                    var startTime = key.Element("StartTime").Value;
                    var arriveStation = key.Element("ArriveStation").Value;
                    var arriveTime = key.Element("ArriveTime").Value;
                    var kM = key.Element("KM").Value;
                    var useDate = key.Element("UseDate").Value;

                    this.Items.Add(new ItemViewModel() { TrainCode = trainCode, StartStation = startStation, StartTime = startTime, ArriveStation = arriveStation, ArriveTime = arriveTime, KM = kM, UseDate = useDate });
                }
            }
            this.IsDataLoaded = true;
            
                // Queued after any sentinel event above, and raised whether or not rows were
                // added.
                Deployment.Current.Dispatcher.BeginInvoke(() => {
                    if (OnLoadComplated != null)
                    {
                        OnLoadComplated(this, null);
                    }
                });
        }
        /// <summary>
        /// Adds one ItemsDetail row per TrainDetailInfo element. The not-found sentinel stops the
        /// loop, but OnDetailLoadComplated is still raised afterwards.
        /// </summary>
        public void LoadDataDetail(XDocument loadedData)
        {
            if (loadedData != null)
            {
                foreach (XElement key in loadedData.Descendants("TrainDetailInfo"))
                {
                    string trainStation;
                    var Station = key.Element("TrainStation").Value;
                    // This text in TrainStation marks an unknown train code; rows added before it
                    // stay, and OnDetailNotFound is queued ahead of OnDetailLoadComplated.
                    if (Station == "数据没有被发现")
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() => {
                            if (OnDetailNotFound != null)
                            {
                                OnDetailNotFound(this, null);
                            }
                        });
                        break;
                    }
                    else
                    {
                        int startD, endD, startI;   //起始索引位置
                        startD = 0;
                        endD = 0;
                        startI = 0;
                        trainStation = "";

                            // Worked case with Station "AB（X：K9）": the colon is at index 4, so
                            // startD is 5, endD is 7 and startI is 2, giving trainStation "K9" and
                            // Station "AB".
                            startD = Station.IndexOf("：") + 1;
                            endD = Station.IndexOf("）");
                            startI = Station.IndexOf("（");
                            // startD is 0 only when there is no full-width colon (IndexOf returns
                            // -1); trainStation then stays empty and Station is kept whole.
                            if (startD != 0)
                            {
                                // If the text has a colon but lacks the closing or opening
                                // bracket, Substring receives a negative index or length and
                                // throws, which from the handler means NetWorry.
                                trainStation = Station.Substring(startD, endD - startD);
                                Station = Station.Substring(0, startI);
                            }
                   
                            var startTime = key.Element("StartTime").Value;
                            var arriveTime = key.Element("ArriveTime").Value;
                            var kM = key.Element("KM").Value;
                            // The bracketed code goes into TrainCode and the shortened name into
                            // TrainStation.
                            this.ItemsDetail.Add(new ItemDetailModel() {TrainCode = trainStation, TrainStation = Station ,StartTime = startTime, ArriveTime = arriveTime, KM = kM });
                    }
                }
            }
            // IsDataLoaded is shared with LoadData, so it reads true after either kind of query.
            this.IsDataLoaded = true;
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                if (OnDetailLoadComplated != null)
                {
                    OnDetailLoadComplated(this, null);
                }
            });

        }

        // 实现 INotifyPropertyChanged 接口
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
