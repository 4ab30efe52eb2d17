/*
 * A bindable row holding a printer's name, status and status description. Each setter stores a new
 * value and raises OnPropertyChanged with the property's name, so bound views refresh only on real
 * changes.
 */
namespace DsMonitor.ViewModel
{
    public class PrinterErrorNotification : ViewModelBase
    {
        private string _Name;
        private string _Status;
        private string _StatusDescription;

        /// <summary>
        /// プリンター名を取得します。
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                // String equality is by value, so setting the same text again, or null over null,
                // raises no notification.
                if (_Name == value)
                {
                    return;
                }
                _Name = value;
                // The name passed must match the property name exactly, or bound views will not
                // refresh.
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// プリンターステータスを取得します。
        /// </summary>
        public string Status
        {
            get { return _Status; }
            set
            {
                if (_Status == value)
                {
                    return;
                }
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// プリンターステータスの詳細を取得します。
        /// </summary>
        public string StatusDescription
        {
            get { return _StatusDescription; }
            set
            {
                if (_StatusDescription == value)
                {
                    return;
                }
                _StatusDescription = value;
                OnPropertyChanged("StatusDescription");
            }
        }
    }
}
