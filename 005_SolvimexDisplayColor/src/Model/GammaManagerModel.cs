/*
 * Edits the per-channel curves of one display path and pushes each change to the graphics
 * hardware. It holds one GammaModel each for red, green, blue and white, seeded from the path's
 * current colors, and listens for their Ramp notifications. Each notification rebuilds the path's
 * color set from that channel's gamma, brightness and contrast plus the shared hue and saturation,
 * and sends it through a real-GPU display device. A snapshot taken at construction backs
 * per-channel undo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Color.Model
{
    public class GammaManagerModel : ModelBase
	{
		private DisplayPathInfo _path = new DisplayPathInfo() { IsTargetAvailable = false };
        private Dictionary<ColorChannel, GammaModel> _gammaModels;
        /// <summary>
        /// Snapshot of the path's colors at construction; it is never refreshed, so undo always
        /// returns to the state when this model was created.
        /// </summary>
        private ColorsData _undo;
		private ColorData _hue = ColorData.FromColorParam(Color.DataType.ColorParam.Hue);
		private ColorData _saturation = ColorData.FromColorParam(Color.DataType.ColorParam.Saturation);
        private bool _isIgnoreSetColor = false;

        public GammaManagerModel(DisplayPathInfo path)
		{
            _path = path;
            _undo = _path.TargetMode.Colors.Clone();
			_hue = _path.TargetMode.Colors.Hue.Clone();
			_saturation = _path.TargetMode.Colors.Saturation.Clone();
			_gammaModels = new Dictionary<ColorChannel, GammaModel>();
			foreach (ColorChannel channel in new ColorChannel[] { ColorChannel.Red, ColorChannel.Green, ColorChannel.Blue, ColorChannel.White })
			{
				_gammaModels.Add(channel, new GammaModel(channel, _path.TargetMode.Colors[channel].Clone(), GammaModel.DefSize));
			}
			foreach (ColorChannel color in _gammaModels.Keys)
			{
				_gammaModels[color].PropertyChanged += GammaManagerModel_PropertyChanged;
			}
		}

		void GammaManagerModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			GammaModel model = sender as GammaModel;
			if (model == null) return;
			if (e.PropertyName == "Ramp")
			{
                SetColor(model, _path);
			}
		}

		private bool SetColor(GammaModel model, DisplayPathInfo path, bool syncWhite = true)
		{
			// Set while SyncColorsToWhite rewrites several channels. Without it, each changed
			// value would push its own update, up to nine device calls instead of one.
			if (_isIgnoreSetColor) return false;
			if (!path.IsTargetAvailable) return false;
			using (IDisplayDevice device = DisplayDevice.CreateInstanceByRealGPU())
			{
				ColorsData colors = _path.TargetMode.Colors.Clone();
				colors[model.ColorChannelValue] = new GammaData(model.Gamma, model.Brightness, model.Contrast);
				// A white change is copied to red, green and blue by SyncWhiteToRGB; a hue or saturation
				// change (syncWhite false) keeps their own curves.
				if (syncWhite && model.ColorChannelValue == ColorChannel.White)
				{
					colors.SyncWhiteToRGB();
				}
				colors[Color.DataType.ColorParam.Hue] = Hue;
				colors[Color.DataType.ColorParam.Saturation] = Saturation;
				// When the rebuilt set equals the current one, the device call is skipped and
				// false is returned.
				if (_path.TargetMode.Colors == colors) return false;
				// The path's colors are replaced before the device call, so they hold the new
				// values even if the device reports an error.
				_path.TargetMode.Colors = colors;
				return device.SetColor(_path) == DisplayErrorCode.Success;
			}
		}

		public GammaModel this[ColorChannel ctype]
		{
			get
			{
				return _gammaModels[ctype];
            }
            set
            {
                GammaModel old;
                if (_gammaModels.TryGetValue(ctype, out old) && old != null)
                {
                    old.PropertyChanged -= GammaManagerModel_PropertyChanged;
                }
                _gammaModels[ctype] = value;
                if (value != null)
                {
                    value.PropertyChanged += GammaManagerModel_PropertyChanged;
                }
            }
		}

        public bool IsSyncToWhite
        {
            get { return _path.TargetMode.Colors.IsSyncAllColors; }
        }

		public ColorData Hue
		{
			get
			{
				return _hue;
			}
			set
			{
				_hue = value;
				OnPropertyChanged("Hue");
				// Hue and saturation belong to no single channel; the white model only serves as
				// the trigger to resend the whole set, without copying white over red, green and blue.
				SetColor(_gammaModels[ColorChannel.White], _path, false);
			}
		}

		public ColorData Saturation
		{
			get
			{
				return _saturation;
			}
            set
            {
                _saturation = value;
                OnPropertyChanged("Saturation");
				SetColor(_gammaModels[ColorChannel.White], _path, false);
            }
		}

        public void SyncColorsToWhite()
        {
            _isIgnoreSetColor = true;
            foreach (ColorChannel color in new ColorChannel[] { ColorChannel.Red, ColorChannel.Green, ColorChannel.Blue })
			{
				_gammaModels[color].Gamma = _gammaModels[ColorChannel.White].Gamma.Clone();
				_gammaModels[color].Brightness = _gammaModels[ColorChannel.White].Brightness.Clone();
				_gammaModels[color].Contrast = _gammaModels[ColorChannel.White].Contrast.Clone();
			}
            _isIgnoreSetColor = false;
            // One push after all three channels match white, carrying the white values plus hue
            // and saturation.
            SetColor(_gammaModels[ColorChannel.White], _path);
		}

		public bool CanUndo(ColorChannel color)
		{
			// For white, a change in hue or saturation also counts, because DoUndo and
			// ResetToDefault for white restore those too.
			bool ret = this._gammaModels[color].Data != this._undo[color];
			return
			    color == ColorChannel.White ? ret
				                            || (this._hue != this._undo.Hue)
				                            || (this._saturation != this._undo.Saturation)
				                            : ret;
		}
		public void DoUndo(ColorChannel color)
		{
			if (color == ColorChannel.White)
			{
				// These fields are set without notification. The Data assignment below raises
				// Ramp, and the SetColor that follows picks up these values.
				this._hue = this._undo.Hue.Clone();
				this._saturation = this._undo.Saturation.Clone();
			}
			this._gammaModels[color].Data = this._undo[color].Clone();
		}

		public void ResetToDefault(ColorChannel color)
		{
			if (color == ColorChannel.White)
			{
				// Reset in place; the channel reset below raises Ramp, which sends them to the
				// device.
				this._hue.ResetToDefault();
				this._saturation.ResetToDefault();
			}
			this._gammaModels[color].ResetToDefault();
		}
	}
}
