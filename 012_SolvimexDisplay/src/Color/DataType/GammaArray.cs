/*
 * Holds three optional arrays of 16-bit entries exposed as Red, Green and Blue, compares them
 * entry by entry, deep-copies them in Clone and writes them to XML as Red, Green and Blue elements
 * in that order. The properties pass the array references through unchanged, so changing an array
 * returned by Red changes this instance, and only Clone produces independent arrays.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.Color.DataType
{
	[Serializable]
	public class GammaArray :ICloneable, IEquatable<GammaArray>,IXmlSerializable
	{
		private ushort[] dbb;
		private ushort[] dbc;
		private ushort[] dbd;

		Object ICloneable.Clone()
		{
			return this.Clone();
		}
		
		/// <summary>
		/// Requires the same runtime type, so an instance of a derived class never equals a plain
		/// GammaArray.
		/// </summary>
		public override bool Equals( Object obj )
		{
			if( obj != null && this.GetType() == obj.GetType() )
			{
				return ( bool )Equals( ( GammaArray )obj );
			}
			return false;
		}
		
		public virtual bool Equals( GammaArray other )
		{
			if( ( object )other == null )
			{
				return false;
			}

			
			bool a;

			if( Equals( dbb, other.dbb ) && Equals( dbc, other.dbc ) && Equals( dbd, other.dbd ) )
			{
				a = true;
			}
			else
			{
				a = false;
			}

			return ( bool )a;
			
		}

		/// <summary>
		/// Two null arrays are equal and a null and a non-null array are not; otherwise the lengths
		/// and then every entry must match, and the first differing entry ends the check with
		/// false.
		/// </summary>
		private bool Equals( ushort[] a, ushort[] b )
		{
			if( a == null )
			{
				return ( bool )( b == null );
			}
			if( b == null )
			{
				return false;
			}
			int num2;
			int num = a.Count<ushort>();
			if( num != b.Count<ushort>() )
			{
				return false;
			}
			for( int i = 0; i < num; i = num2 + 1 )
			{
				if( a[i] != b[ i ] )
				{
					return false;
				}
				num2 = i;
			}
			return true;
		}

		public ushort[] Red
		{
			get
			{
				return this.dbb;
			}
			set
			{
				this.dbb = value;
			}
		}

		public ushort[] Green
		{
			get
			{
				return this.dbc;
			}
			set
			{
				this.dbc = value;
			}
		}

		public ushort[] Blue
		{
			get
			{
				return this.dbd;
			}
			set
			{
				this.dbd = value;
			}
		}

		/// <summary>
		/// MemberwiseClone copies only the array references, so each non-null array is replaced by
		/// its own copy, while a null array stays null in the clone.
		/// </summary>
		public GammaArray Clone()
		{
			GammaArray gammaArray = ( GammaArray )base.MemberwiseClone();
			ushort[] red = this.dbb;
			ushort[] array;
			if( red != null )
			{
				ushort[] source = ( ushort[ ] )red.Clone();
				gammaArray.dbb = source;
			}
			ushort[] green = this.dbc;
			if( green != null )
			{
				ushort[] source2 = ( ushort[ ] )green.Clone();
				gammaArray.dbc = source2;
			}
			ushort[] blue = this.dbd;
			if( blue != null )
			{
				array = ( ushort[ ] )blue.Clone();
				gammaArray.dbd = array;
			}
			
			return gammaArray;
		}

		public GammaArray()
		{
			this.dbb = null;
			this.dbc = null;
			this.dbd = null;
			return;
		}
		
		/// <summary>
		/// The null tests go through object to compare references without calling this operator
		/// again; two non-null operands are compared with Equals(GammaArray).
		/// </summary>
		public static bool operator ==( GammaArray a, GammaArray b )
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
		
		public static bool operator !=( GammaArray a, GammaArray b )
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

		public virtual void WriteXml( XmlWriter writer )
		{
			XmlSerializer bytesSerializer = new XmlSerializer( typeof( ushort[] ) );
			Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Serialize( writer, "Red", dbb, bytesSerializer );
			Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Serialize( writer, "Green", dbc, bytesSerializer );
			Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Serialize( writer, "Blue", dbd, bytesSerializer ); 

			return;
		}

		/// <summary>
		/// Steps into the element and reads the three arrays in WriteXml's order, overwriting all
		/// three fields; an empty element leaves them unchanged.
		/// </summary>
		public virtual void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}

				XmlSerializer bytesSerializer = new XmlSerializer( typeof( ushort[] ) );
				dbb = Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Deserialize( reader, "Red", bytesSerializer );
				dbc = Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Deserialize( reader, "Green", bytesSerializer );
				dbd = Solvimex.Display.DataType.ValueSerializeTool<ushort[]>.Deserialize( reader, "Blue", bytesSerializer );
				reader.ReadEndElement();
			}
			return;
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}


	}
}
