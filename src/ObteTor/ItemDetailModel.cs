/*
 * Holds one stop of a train's route as display strings and raises PropertyChanged from each setter
 * that receives a new value; LoadDataDetail fills it from a TrainDetailInfo element.
 */
using System.ComponentModel;

namespace ObteTor
{
    public class ItemDetailModel : INotifyPropertyChanged
    {
        /// <summary>
        /// LoadDataDetail fills this with the text between the full-width colon and the closing
        /// bracket of the station text, not from a separate element, and leaves it empty when that
        /// text has no full-width colon.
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
                // String != compares by value, so assigning equal text raises no event; the other
                // setters follow the same rule.
                if (value != _trainCode)
                {
                    _trainCode = value;
                    NotifyPropertyChanged("TrainCode");
                }
            }
        }
        /// <summary>
        /// Holds the station name with its bracketed part removed, when the station text had one.
        /// </summary>
        private string _trainStation;
        /// <summary>
        /// 火车站
        /// </summary>
        public string TrainStation
        {
            get
            {
                return _trainStation;
            }
            set
            {
                if (value != _trainStation)
                {
                    _trainStation = value;
                    NotifyPropertyChanged("TrainStation");
                }
            }
        }

        private string _startTime;
        /// <summary>
        /// 出发时间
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
        private string _arriveTime;

        /// <summary>
        /// 抵达时间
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

        /// <summary>
        /// Kept as the reply's text; nothing here parses it as a number.
        /// </summary>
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
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber that leaves between the check and the
            // call cannot make the call hit null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // The sender is the row itself; the name passed must match a property name for
                // bindings to refresh.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
