/*
 * Wraps one display path as a selectable list entry with a display name, an enabled flag and an
 * order index.
 */
using System.ComponentModel;
using Solvimex.Display.DataType;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Configuration.Model
{
    public class DisplayViewType : ModelBase
    {
        public string DisplayName
        {
            get;
            private set;
        }
        private bool _isenabled;
        public bool IsEnabled
        {
            get { return _isenabled; }
            set
            {
                _isenabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private DisplayPathInfo _basevalue;
        public string Key
        {
            get;
            private set;
        }

        //設定が行われた順のインデックス
        public int Index
        {
            get;
            set;
        }

        public DisplayPathInfo Value
        {
            get { return _basevalue; }
        }

        /// <summary>
        /// Unlike the IsEnabled setter, this method updates the field without raising change
        /// notification.
        /// </summary>
        public void SetEnable(bool val)
        {
            _isenabled = val;
        }

        public void SetDisplayName(string name)
        {
            DisplayName = name;
        }
        public DisplayViewType(int index, DisplayPathInfo value, bool isenabled)
        {
            // A null path is replaced by a new default DisplayPathInfo, so Value is never null.
            if (value == null)
                _basevalue = new DisplayPathInfo();
            else
                _basevalue = value;
            Index = index;
            _isenabled = isenabled;
            // Key joins the adapter path with the target ID as eight hex digits. For example,
            // target 5 gives the adapter path followed by 00000005.
            Key = string.Format("{0}{1:X8}", _basevalue.AdapterDevicePath, _basevalue.TargetID);
            // An internal connector uses the localised internal-panel name, and any other
            // connector uses the monitor's friendly name.
            DisplayName = string.Format("{0}", _basevalue.OutputConnector == OutputTechnology.INTERNAL ? Properties.Resources.Dev_InernalLCD : _basevalue.TargetDevice.MonitorFriendlyDeviceName);
        }
    }
}
