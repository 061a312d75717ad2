/*
 * Keeps a ratio of two unsigned integers and can derive it from a floating-point number by
 * repeatedly inverting the fractional part. The RefreshRate properties divide numerator by
 * denominator and return 0 when the denominator is 0. The XML form is a Numerator element followed
 * by a Denominator element.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.DataType
{
	[Serializable]
	public partial struct Rational:IXmlSerializable
	{
		private uint _numerator;
		private uint _denominator;

		public uint Numerator
		{
			get
			{
				return _numerator;
			}
		}
		
		public uint Denominator
		{
			get
			{
				return _denominator;
			}
		}

		/// <summary>
		/// Uses the float overload of GetDenominator, so 2.5 becomes 5/2.
		/// </summary>
		public Rational( float v )
		{
			float d = GetDenominator( (float)v );
			double denominator = ( double )d;
			this._numerator = ( uint )Math.Round( v * denominator );
			this._denominator = ( uint )Math.Round( denominator );
			return;
		}


		/// <summary>
		/// Unrolls the first step of GetDenominator(v), which gives the same denominator, then
		/// scales v by it: 59.94 gives 2997/50 and 60 gives 60/1.
		/// </summary>
		public Rational( double v )
		{
			double d;
			double double2 = v - ( ( int )v );
			if( Math.Abs( double2 ) < 1.0E-05 )
			{
				double num = 1.0;
				d = num;
			}
			else
			{
				double num2 = 1.0 / double2;
				d = GetDenominator( num2 ) * num2;
			}
			this._numerator = ( uint )Math.Round( d * v );
			this._denominator = ( uint )Math.Round( d );
			return;

		}

		public Rational( uint n, uint d )
		{
			this._numerator = n;
			this._denominator = d;
			return;
		}

		/// <summary>
		/// Same recursion as the double overload below, with each intermediate result cast to
		/// float.
		/// </summary>
		public static float GetDenominator( float v )
		{
			double float3 = ( float )v - ( ( int )v );
			if( Math.Abs( (float)float3 ) < 1.0E-05 )
			{
				return 1f;
			}
			v = ( float )( 1.0 / float3 );
			return ( float )( GetDenominator( (float)v ) * ( double )v );
		}
		/// <summary>
		/// Returns 1 once the fractional part is below 0.00001; otherwise it recurses on the
		/// reciprocal of the fractional part and multiplies that reciprocal back in. For 59.94 the
		/// reciprocals 1.0638, 15.667, 1.5 and 2 multiply out to about 50.
		/// </summary>
		public static double GetDenominator( double v )
		{
			double double2 = v - ( ( int )v );
			if( Math.Abs( (double)double2 ) < 1.0E-05 )
			{
				return 1.0;
			}
			v = 1.0 / double2;
			return GetDenominator( v ) * v;
		}

		public static bool op_Inequality( ValueType a, ValueType b ) { return !op_Equality( a, b ); }

		public float RefreshRateF
		{
			get
			{
				uint dnm = this._denominator;
				if (dnm == 0)
				{
					return 0f;
				}

				return ( float )( ( double )( float )( double )this._numerator / ( double )( float )( double )dnm ); 
			}
		}
		public double RefreshRate
		{
			get
			{
				uint dnm = this._denominator;
				if( dnm == 0 )
				{
					return 0.0;
				}
				return ( double )this._numerator / ( double )dnm;
			}
		}

		/// <summary>
		/// Rounds halves away from zero, so 2997/50 gives 60, and 119/2, which is 59.5, also gives
		/// 60.
		/// </summary>
		public uint RefreshRateRounded
		{
			get
			{
				double rr;

				uint dnm = this._denominator;
				if( dnm == 0 )
				{
					rr = 0.0;
				}
				else
				{
					rr = ( double )this._numerator / ( double )dnm;
				}

				return ( uint )Math.Round( rr, 0, MidpointRounding.AwayFromZero );
			}
		}

		/// <summary>
		/// Puts the truncated integer quotient before the fraction, as in "59,(2997/50)", and a
		/// dash in its place when the denominator is 0.
		/// </summary>
		public override string ToString()
		{
			uint denominator = this._denominator;
			if( denominator != 0u )
			{
				uint numerator = ( uint )( this._numerator / denominator );
				return string.Format( "{0},({1}/{2})", numerator, this._numerator, denominator );
			}
			else
			{
				uint numerator = this._numerator;
				return string.Format( "-,({0}/{1})", numerator, 0u );
			}
		}

		public void WriteXml( XmlWriter writer )
		{
			XmlSerializer uintSerializer = new XmlSerializer( typeof( uint ) );

			writer.WriteStartElement( "Numerator" );
			uintSerializer.Serialize( writer, _numerator );
			writer.WriteEndElement();	//	Numerator

			writer.WriteStartElement( "Denominator" );
			uintSerializer.Serialize( writer, _denominator );
			writer.WriteEndElement();	//	Denominator

			return;
		}

		public void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}
				XmlSerializer uintSerializer = new XmlSerializer( typeof( uint ) );
				this._numerator = ValueSerializeTool<uint>.Deserialize( reader, "Numerator", uintSerializer );
				this._denominator = ValueSerializeTool<uint>.Deserialize( reader, "Denominator", uintSerializer );

				reader.ReadEndElement();	//	Rational
			}
			return;
		}

		public XmlSchema GetSchema()
		{
			return null;
		}

	}
}
