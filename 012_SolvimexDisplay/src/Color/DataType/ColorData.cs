/*
 * Holds one adjustable color setting: a current value with its default, lower bound, upper bound
 * and step size, which can be written to and read from XML as five child elements. The
 * constructors and the Value, Default and Step setters accept a number only when it fits the
 * current range and otherwise keep the old number, while Min and Max take any number.
 * FromColorParam builds an instance from the ColorDefines constants, and equality compares all
 * five numbers exactly.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.Color.DataType
{
	[Serializable]
	public class ColorData:IXmlSerializable, IEquatable<ColorData>, ICloneable
	{
		private double _value;
		private double _default;
		private double _min;
		private double _max;
		private double _step;

		/// <summary>
		/// Stores min and max first so the checks below use the new bounds. A value or default
		/// outside [min, max], or a step not below max - min, is dropped and the field keeps its
		/// earlier content, which is 0 on a new instance; set(120, 0, -60, 100, 1) leaves value at
		/// 0.
		/// </summary>
		private void set( double value, double @default, double min, double max, double step )
		{
			this._min = min;
			this._max = max;
			if( step < max - min )
			{
				this._step = step;
			}

			if( ( min <= value ) && ( value <= max ) )
			{
				this._value = value;
			}
			if( ( min <= @default ) && ( @default <= max ) )
			{
				this._default = @default;
			}
			
			return;

		}
		Object ICloneable.Clone()
		{
			return ( ColorData )MemberwiseClone();
		}
		public ColorData Clone()
		{
			return ( ColorData )MemberwiseClone();
		}

		[XmlIgnore]
		public double Value
		{
			get
			{
				return this._value;
			}
			set
			{
				if( ( this._min <= value ) && ( value <= this._max ) )
				{
					this._value = value;
				}
			}
		}

		[XmlIgnore]
		public double Default
		{
			get
			{
				return this._default;
			}
			set
			{
				if( ( this._min <= value ) && ( value <= this._max ) )
				{
					this._default = value;
				}
			}
		}

		[XmlIgnore]
		public double Min
		{
			get
			{
				return this._min;
			}
			// Changing Min or Max does not re-check Value or Default, so either may lie outside
			// the new range afterwards.
			set
			{
				this._min = value;
			}
		}

		[XmlIgnore]
		public double Max
		{
			get
			{
				return this._max;
			}
			set
			{
				this._max = value;
			}
		}

		[XmlIgnore]
		public double Step
		{
			get
			{
				return this._step;
			}
			// Same rule as in set: a step equal to or wider than the whole range is ignored.
			set
			{
				if( value < this._max - this._min )
				{
					this._step = value;
				}
			}
		}

		public ColorData( double value, double defvalue, double min, double max, double step )
		{
			set( value, defvalue, min, max, step );
		}

		public ColorData( double value, ColorData basevalue )
		{
			set( value, basevalue._default, basevalue._min, basevalue._max, basevalue._step );
		}
		
		/// <summary>
		/// All five arguments are the same number, so max - min is 0 and step is kept only for a
		/// negative number; ColorData(3) gives value, default, min and max of 3 with step 0.
		/// </summary>
		public ColorData( double value )
		{
			set( value, value, value, value, value );
		}

		public ColorData()
		{
			return;
		}

		/// <summary>
		/// Gamma, for example, yields value and default 1.0, range 0.4 to 5.0 and step 0.1, which
		/// passes the step check because 0.1 is below 4.6. Any other parameter gets an all-zero
		/// instance.
		/// </summary>
		public static ColorData FromColorParam(ColorParam param)
		{
			switch (param)
			{
			case ColorParam.Gamma:
				return new ColorData(ColorDefines.GammaDefault, ColorDefines.GammaDefault, ColorDefines.GammaMin, ColorDefines.GammaMax, ColorDefines.GammaStep);
			case ColorParam.Brightness:
				return new ColorData(ColorDefines.BrightnessDefault, ColorDefines.BrightnessDefault, ColorDefines.BrightnessMin, ColorDefines.BrightnessMax, ColorDefines.BrightnessStep);
			case ColorParam.Contrast:
				return new ColorData(ColorDefines.ContrastDefault, ColorDefines.ContrastDefault, ColorDefines.ContrastMin, ColorDefines.ContrastMax, ColorDefines.ContrastStep);
			case ColorParam.Hue:
				return new ColorData(ColorDefines.HueDefault, ColorDefines.HueDefault, ColorDefines.HueMin, ColorDefines.HueMax, ColorDefines.HueStep);
			case ColorParam.Saturation:
				return new ColorData(ColorDefines.SaturationDefault, ColorDefines.SaturationDefault, ColorDefines.SaturationMin, ColorDefines.SaturationMax, ColorDefines.SaturationStep);
			default:
				return new ColorData(0, 0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Casting to object makes the null tests compare references instead of calling this
		/// operator again; two nulls are equal and a null never equals an instance.
		/// </summary>
		public static bool operator ==( ColorData a, ColorData b )
		{
			if( ( object )a == null )
			{
				return ( bool )( ( object )b == null );
			}
			if( ( object )b == null )
			{
				return false;
			}
			return ( bool )a.Equals( b );
		}

		public static bool operator !=( ColorData a, ColorData b )
		{
			if( ( object )a == null )
			{
				return ( object )b != null;
			}
			if( ( object )b == null )
			{
				return true;
			}
			return !a.Equals( b );
		}
		
		/// <summary>
		/// Requires the exact same runtime type, so a derived instance never equals a plain
		/// ColorData even with equal numbers.
		/// </summary>
		public override bool Equals( Object obj )
		{
			if( obj != null && this.GetType() == obj.GetType() )
			{
				return ( bool )Equals( ( ColorData )obj );
			}
			return false;
		}
		public virtual bool Equals( ColorData other )
		{
			if( ( object )other == null )
			{
				return false;
			}
			return ( this._value == other._value )
				&& ( this._default == other._default )
				&& ( this._min == other._min )
				&& ( this._max == other._max )
				&& ( this._step == other._step );
		}

		/// <summary>
		/// Applies the default only if it lies inside the current range, which may differ from the
		/// range in force when the default was set.
		/// </summary>
		public void ResetToDefault()
		{
			double temp = this._default;
			if( ( this._min <= temp ) && ( temp <= this._max ) )
			{
				this._value = temp;
			}
			return;
		}

		public override string ToString()
		{
			return string.Format( "{0} (Max:{1} Min:{2} Default:{3} Step:{4})", this._value, this._max, this._min, this._default, this._step );
		}

		/// <summary>
		/// Writes Value, Default, Min, Max and Step as sibling elements in this order, each
		/// wrapping the double serializer's output.
		/// </summary>
		public virtual void WriteXml( XmlWriter writer )
		{


			XmlSerializer doubleSerializer = new XmlSerializer( typeof( double ) );

			writer.WriteStartElement( "Value" );
			doubleSerializer.Serialize( writer, this._value );
			writer.WriteEndElement();	//	Value

			writer.WriteStartElement( "Default" );
			doubleSerializer.Serialize( writer, this._default );
			writer.WriteEndElement();	//	Default

			writer.WriteStartElement( "Min" );
			doubleSerializer.Serialize( writer, this._min );
			writer.WriteEndElement();	//	Min

			writer.WriteStartElement( "Max" );
			doubleSerializer.Serialize( writer, this._max );
			writer.WriteEndElement();	//	Max

			writer.WriteStartElement( "Step" );
			doubleSerializer.Serialize( writer, this._step );
			writer.WriteEndElement();	//	Step

			return;
		}

		/// <summary>
		/// Steps into the element and reads the five numbers in WriteXml's order, assigning the
		/// fields directly so the range checks of the setters are skipped; an empty element leaves
		/// all fields as they were.
		/// </summary>
		public virtual void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}
				XmlSerializer doubleSerializer = new XmlSerializer( typeof( double ) );
				this._value = Solvimex.Display.DataType.ValueSerializeTool<double>.Deserialize( reader, "Value", doubleSerializer );
				this._default = Solvimex.Display.DataType.ValueSerializeTool<double>.Deserialize( reader, "Default", doubleSerializer );
				this._min = Solvimex.Display.DataType.ValueSerializeTool<double>.Deserialize( reader, "Min", doubleSerializer );
				this._max = Solvimex.Display.DataType.ValueSerializeTool<double>.Deserialize( reader, "Max", doubleSerializer );
				this._step = Solvimex.Display.DataType.ValueSerializeTool<double>.Deserialize( reader, "Step", doubleSerializer );

				reader.ReadEndElement();	//	ColorData
			}
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}
	}
}
