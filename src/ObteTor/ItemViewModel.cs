/*
 * Represents one train in a station-to-station search result. Its seven strings are copied as
 * received from a TimeTable element by LoadData, and each setter raises PropertyChanged only when
 * the text changes, so bound list rows refresh.
 */
using System.ComponentModel;

namespace ObteTor
{
    public class ItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Comes from the TimeTable's TrainCode element; LoadData stops at a row whose code is the
        /// no-train sentinel, so that row never reaches this property.
        /// </summary>
        private string _trainCode;
        /// <summary>
        /// 火车编号
        /// </summary>
        public string TrainCode
        {
            get
            {
                return _trainCode;
            }
            set
            {
                // Strings are compared by value: setting the same text again raises nothing, and
                // neither does setting null over null.
                if (value != _trainCode)
                {
                    _trainCode = value;
                    NotifyPropertyChanged("TrainCode");
                }
            }
        }

        private string _startStation;
        /// <summary>
        /// 出发站
        /// </summary>
        public string StartStation
        {
            get
            {
                return _startStation;
            }
            set
            {
                if (value != _startStation)
                {
                    _startStation = value;
                    NotifyPropertyChanged("StartStation");
                }
            }
        }

        /// <summary>
        /// Times, distance and run days are all kept as raw text, so sorting or arithmetic on them
        /// needs parsing first.
        /// </summary>
        private string _startTime;
        /// <summary>
        /// 发车时间
        /// </summary>
        public string StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                if (value != _startTime)
                {
                    _startTime = value;
                    NotifyPropertyChanged("StartTime");
                }
            }
        }

        private string _arriveStation;
        /// <summary>
        /// 终点站
        /// </summary>
        public string ArriveStation
        {
            get
            {
                return _arriveStation;
            }
            set
            {
                if (value != _arriveStation)
                {
                    _arriveStation = value;
                    NotifyPropertyChanged("ArriveStation");
                }
            }
        }

        private string _arriveTime;
        /// <summary>
        /// 到达时间
        /// </summary>
        public string ArriveTime
        {
            get
            {
                return _arriveTime;
            }
            set
            {
                if (value != _arriveTime)
                {
                    _arriveTime = value;
                    NotifyPropertyChanged("ArriveTime");
                }
            }
        }

        private string _kM;
        /// <summary>
        /// 里程
        /// </summary>
        public string KM
        {
            get
            {
                return _kM;
            }
            set
            {
                if (value != _kM)
                {
                    _kM = value;
                    NotifyPropertyChanged("KM");
                }
            }
        }

        /// <summary>
        /// Copied from the UseDate element; like the other fields it may hold empty text, but not
        /// null when filled by LoadData, since Value of a present element is a string.
        /// </summary>
        private string _useDate;
        /// <summary>
        /// 运行天数
        /// </summary>
        public string UseDate
        {
            get
            {
                return _useDate;
            }
            set
            {
                if (value != _useDate)
                {
                    _useDate = value;
                    NotifyPropertyChanged("UseDate");
                }
            }
        }

        /// <summary>
        /// Without subscribers, the setters' notifications do nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same delegate even if
            // subscribers change in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // The name each setter passes must spell its property exactly, or bound controls
                // will not update.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
