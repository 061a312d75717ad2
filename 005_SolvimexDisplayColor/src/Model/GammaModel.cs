/*
 * Holds one channel's gamma, brightness and contrast and turns them into a lookup ramp of Size
 * entries, 256 by default. Each accepted change recomputes the ramp in place and raises Ramp,
 * which is how listeners learn the curve moved. Out-of-range values are not clamped; they are
 * rejected through the base class error list.
 */
using System;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.Color.Model
{
    public class GammaModel : ModelBase
	{
		public const int DefSize = 256;
		private GammaData _data = new GammaData(ColorData.FromColorParam(ColorParam.Gamma));
		private double[] _ramp;
		private int _size = DefSize;

		public ColorChannel ColorChannelValue { get; set; }
		public GammaData Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				updateRamp();
			}
		}
		public double[] Ramp
		{
			get
			{
				return _ramp;
			}
			set
			{
				_ramp = value;
				OnPropertyChanged("Ramp");
			}
		}

		public ColorData Gamma
		{
			get
			{
				return _data.Gamma;
			}
			set
			{
				// Bounds come from the current data. A rejected value keeps the old one and
				// records an error under Gamma; no ramp update is raised.
				if (value.Value < _data.Gamma.Min || _data.Gamma.Max < value.Value)
				{
					base.SetError("Gamma", "Abnormal Gamma value");
					return;
				}
				base.ClearError("Gamma");
				if (_data.Gamma.Value != value.Value)
				{
                    _data[ColorParam.Gamma] = new ColorData(value.Value, _data.Gamma);
                    updateRamp();
				}
			}
		}

		public ColorData Brightness
		{
			get
			{
				return _data.Brightness;
			}
			set
			{
				if (value.Value < _data.Brightness.Min || _data.Brightness.Max < value.Value)
				{
					base.SetError("Brightness", "Abnormal Brightness value");
					return;
				}
				base.ClearError("Brightness");
				if (_data.Brightness.Value != value.Value)
				{
                    _data[ColorParam.Brightness] = new ColorData(value.Value, _data.Brightness);
                    updateRamp();
				}
			}
		}

		public ColorData Contrast
		{
			get
			{
				return _data.Contrast;
			}
			set
			{
				if (value.Value < _data.Contrast.Min || _data.Contrast.Max < value.Value)
				{
					base.SetError("Contrast", "Abnormal Contrast value");
					return;
				}
				base.ClearError("Contrast");
				if (_data.Contrast.Value != value.Value)
				{
					_data[ColorParam.Contrast] = new ColorData(value.Value, _data.Contrast);
                    updateRamp();
				}
			}
		}

		public int Size
		{
			get
			{
				return _size;
			}
			set
			{
				if (value <= 0)
				{
					base.SetError("Size", "Size must be over Zero");
					return;
				}
				base.ClearError("Size");
				if (_size != value)
				{
					_size = value;
					// A new size needs a new array before recalculating, because calcRamp fills
					// the existing array.
					initArray();
					updateRamp();
				}
			}
		}

		public void ResetToDefault()
		{
            Data = new GammaData(
					new ColorData(_data.Gamma.Default, _data.Gamma), 
					new ColorData(_data.Brightness.Default, _data.Brightness), 
					new ColorData(_data.Contrast.Default, _data.Contrast));
		}
		public GammaModel(ColorChannel colorName)
			: this(colorName, new GammaData(ColorData.FromColorParam(ColorParam.Gamma)), DefSize)
		{
		}

		public GammaModel(ColorChannel colorName, GammaData data, int size)
		{
			_data = data;
			this.ColorChannelValue = colorName;
			// _size already starts at 256, so a size of zero or less records an error and keeps
			// 256.
			this.Size = size;
			initArray();
			updateRamp();
		}

		private void initArray()
		{
			_ramp = new double[Size];
		}

		private void updateRamp()
		{
			calcRamp();
			OnPropertyChanged("Ramp");
		}

		private void calcRamp()
		{
			// A zero default contrast or zero maximum brightness would divide by zero in
			// calcRampValue. In that case the ramp is left unchanged, though updateRamp still
			// raises Ramp.
			if (this._data.Contrast.Default == 0) { return; }
			if (this._data.Brightness.Max == 0) { return; }

			double length = this._ramp.Length;
			// A gamma of zero or below gives an all-zero ramp.
			if (_data.Gamma.Value <= 0)
			{
				for (int i = 0; i < this._ramp.Length; i++)
				{
					this._ramp[i] = 0.0;
				}
				return;
			}
			else if (_data.Gamma.Value == 1)
			{
				for (int i = 0; i < this._ramp.Length; i++)
				{
					this._ramp[i] = calcRampValue(i, length);
				}
				return;
			}
			// Otherwise input i is first reshaped to length times (i/length) raised to 1/gamma.
			// With 256 entries and gamma 2, i = 64 becomes 256 × 0.5 = 128.
			double gamma = 1.0 / _data.Gamma.Value;
			for (int i = 0; i < this._ramp.Length; i++)
			{
				this._ramp[i] = calcRampValue(length * Math.Pow((double)i / length, gamma), length);
			}

		}

		private double calcRampValue(double x, double length)
		{
			// Contrast scales relative to its default, and brightness adds an offset as a share of
			// the full length. At default contrast and brightness 0, x = 128 gives 128. With
			// brightness at half its maximum, 128 is added, giving 256, which is clamped to 255.
			double v = _data.Contrast.Value / _data.Contrast.Default * x
						+ length * _data.Brightness.Value / _data.Brightness.Max;
			if (v < 0)
			{
				v = 0;
			}
			else if (v >= length)
			{
				v = (double)(length - 1);
			}
			return v;
		}
	}
}
