/*
 * The per-display, per-channel gamma editor behind GammaViewControl. It lists the displays whose colour
 * the GPU driver reports (DisplayManagerModel) and edits one channel (All = white, red, green or blue) of
 * the selected display through its GammaManagerModel: each value set here is handed to the channel's
 * GammaModel, whose new ramp the manager sends to the device. Undo, reset and "same as All" are passed
 * on to the manager for the selected channel.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.Model;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Color.ViewModel
{
    /// <summary>
    /// ガンマ調整の ViewModel
    /// </summary>
    public class GammaViewModel : ViewModelBase
    {
        private readonly DisplayManagerModel _displays = new DisplayManagerModel();
        private readonly List<string> _displayNames = new List<string>();
        private int _selectedDisplay = 0;
        private ColorChannel _channel = ColorChannel.White;
        private DelegateCommand<string> _selectChannelCommand;
        private DelegateCommand _undoCommand;
        private DelegateCommand _resetCommand;
        private DelegateCommand _syncToWhiteCommand;

        public GammaViewModel()
        {
            _displays.UpdateDevices();
            foreach (var device in _displays.GetItems())
            {
                _displayNames.Add(device.Item1.OutputConnector.ToString());
            }
        }

        /// <summary>
        /// 色を調整できるディスプレイ
        /// </summary>
        public IList<string> Displays
        {
            get { return _displayNames; }
        }

        public int SelectedDisplay
        {
            get { return _selectedDisplay; }
            set
            {
                _selectedDisplay = value;
                OnPropertyChanged("SelectedDisplay", "Current", "Gamma", "Brightness", "Contrast", "Hue", "Saturation");
            }
        }

        /// <summary>
        /// 調整するチャンネル (White = すべて)
        /// </summary>
        public ColorChannel Channel
        {
            get { return _channel; }
            set
            {
                _channel = value;
                OnPropertyChanged("Channel", "Current", "Gamma", "Brightness", "Contrast");
            }
        }

        /// <summary>
        /// 選択中のディスプレイの GammaManagerModel (ディスプレイが無いときは null)
        /// </summary>
        public GammaManagerModel Manager
        {
            get
            {
                var device = _displays[_selectedDisplay];
                return (device == null) ? null : device.Item2;
            }
        }

        /// <summary>
        /// 選択中のチャンネル (値の範囲と曲線の表示用)
        /// </summary>
        public GammaModel Current
        {
            get { return (Manager == null) ? null : Manager[_channel]; }
        }

        public double Gamma
        {
            get { return (Current == null) ? 0 : Current.Gamma.Value; }
            set { setChannelValue(ColorParam.Gamma, value); }
        }

        public double Brightness
        {
            get { return (Current == null) ? 0 : Current.Brightness.Value; }
            set { setChannelValue(ColorParam.Brightness, value); }
        }

        public double Contrast
        {
            get { return (Current == null) ? 0 : Current.Contrast.Value; }
            set { setChannelValue(ColorParam.Contrast, value); }
        }

        public double Hue
        {
            get { return (Manager == null) ? 0 : Manager.Hue.Value; }
            set
            {
                if (Manager == null) return;
                Manager.Hue = new ColorData(value, Manager.Hue);
                OnPropertyChanged("Hue");
            }
        }

        public double Saturation
        {
            get { return (Manager == null) ? 0 : Manager.Saturation.Value; }
            set
            {
                if (Manager == null) return;
                Manager.Saturation = new ColorData(value, Manager.Saturation);
                OnPropertyChanged("Saturation");
            }
        }

        public DelegateCommand<string> SelectChannelCommand
        {
            get
            {
                return _selectChannelCommand ?? (_selectChannelCommand = new DelegateCommand<string>(
                    name => Channel = (ColorChannel)Enum.Parse(typeof(ColorChannel), name), name => true));
            }
        }

        public DelegateCommand UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = new DelegateCommand(
                    () => { Manager.DoUndo(_channel); changedAll(); },
                    () => Manager != null && Manager.CanUndo(_channel)));
            }
        }

        public DelegateCommand ResetCommand
        {
            get
            {
                return _resetCommand ?? (_resetCommand = new DelegateCommand(
                    () => { Manager.ResetToDefault(_channel); changedAll(); },
                    () => Manager != null));
            }
        }

        public DelegateCommand SyncToWhiteCommand
        {
            get
            {
                return _syncToWhiteCommand ?? (_syncToWhiteCommand = new DelegateCommand(
                    () => { Manager.SyncColorsToWhite(); changedAll(); },
                    () => Manager != null));
            }
        }

        private void setChannelValue(ColorParam param, double value)
        {
            GammaModel model = Current;
            if (model == null) return;
            // GammaModel checks the value against the channel's range (a value out of it is refused)
            switch (param)
            {
                case ColorParam.Gamma: model.Gamma = new ColorData(value); break;
                case ColorParam.Brightness: model.Brightness = new ColorData(value); break;
                case ColorParam.Contrast: model.Contrast = new ColorData(value); break;
            }
            OnPropertyChanged(param.ToString(), "Current");
        }

        private void changedAll()
        {
            OnPropertyChanged("Current", "Gamma", "Brightness", "Contrast", "Hue", "Saturation");
        }
    }
}
