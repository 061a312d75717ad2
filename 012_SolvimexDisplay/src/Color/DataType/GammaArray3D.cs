/*
 * Keeps a three-dimensional color lookup table as one flat byte array of depth × depth × depth
 * cells, each ColorCount bytes wide, with the first three bytes of a cell holding red, green and
 * blue. The sized constructor or MakeLUT allocates a zeroed table; SetValue and GetValue address a
 * cell by three indices, and GetIndex gives its byte offset. Only the bytes go to XML, and ReadXml
 * rebuilds Depth from their count.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.Color.DataType
{
	[Serializable]
	public class GammaArray3D :ICloneable, IEquatable<GammaArray3D>, IXmlSerializable
	{
		[XmlIgnore]
		private int _depth;
		[XmlIgnore]
		private int _colorcount;

		private byte[] dbe;

		Object ICloneable.Clone()
		{
			return this.Clone();
		}

		public override bool Equals( Object obj )
		{
			if( obj != null && this.GetType() == obj.GetType() )
			{
				return ( bool )Equals( ( GammaArray3D )obj );
			}
			return false;
		}

		/// <summary>
		/// Only the table bytes are compared, so instances with equal bytes but different Depth or
		/// ColorCount are equal.
		/// </summary>
		public virtual bool Equals( GammaArray3D other )
		{
			if( ( object )other == null )
			{
				return false;
			}

			return ( bool )Equals( dbe, other.dbe );

		}


		private bool Equals( byte[] a, byte[] b )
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
			int num = a.Count<byte>();
			if( num != b.Count<byte>() )
			{
				return false;
			}
			for( int i = 0; i < num; i = num2 + 1 )
			{
				if( a[i] != b[i] )
				{
					return false;
				}
				num2 = i;
			}
			return true;
		}


		public byte[] LUT
		{
			get
			{
				return this.dbe;
			}
			set
			{
				this.dbe = value;
			}
		}


		[XmlIgnore]
		public int Depth
		{
			get
			{
				return _depth;
			}
			private set
			{
				_depth = value;
			}
		}

		[XmlIgnore]
		public int ColorCount
		{
			get
			{
				return _colorcount;
			}
			private set
			{
				_colorcount = value;
			}
		}

		/// <summary>
		/// Depth and ColorCount come along through MemberwiseClone, while the table gets its own
		/// copy so writes to the clone leave this instance unchanged.
		/// </summary>
		public GammaArray3D Clone()
		{
			GammaArray3D gammaArray = ( GammaArray3D )base.MemberwiseClone();
			byte[] legacyLUT = this.dbe;
			byte[] lut;
			if( legacyLUT != null )
			{
				lut = ( byte[] )legacyLUT.Clone();
				gammaArray.dbe = lut;
			}

			return gammaArray;

		}

		public GammaArray3D(int depth, int colorcount)
		{
			byte[] array = new byte[depth * depth * depth * colorcount];
			this.dbe = array;
			this._depth = depth;
			this._colorcount = colorcount;
			return;
		}

		/// <summary>
		/// ColorCount starts at 4, and ReadXml uses it to work out Depth from the table length.
		/// </summary>
		public GammaArray3D()
		{
			this.dbe = null;
			this._depth = ( int )0;
			this._colorcount = ( int )4;
			return;
		}


		/// <summary>
		/// Replaces any existing table with a zeroed one; the old contents are discarded, not
		/// copied over.
		/// </summary>
		public void MakeLUT( int depth, int colorcount )
		{
			byte[] lut = new byte[depth * depth * depth * colorcount];
			this.dbe = lut;
			this._depth = depth;
			this._colorcount = colorcount;
			return;
		}

		/// <summary>
		/// Red varies fastest, then green, then blue: with depth 17 and ColorCount 4, cell (1, 2,
		/// 3) starts at 4 × ((17 × 3 + 2) × 17 + 1) = 3608.
		/// </summary>
		public int GetIndex( int iR, int iG, int iB )
		{
			int depth = this._depth;
			return this._colorcount * ( ( depth * iB + iG ) * depth + iR );
		}

		public void SetValue( int iR, int iG, int iB, byte r, byte g, byte b )
		{
			int num;
			byte[] lut = this.dbe;
			if( lut != null )
			{
				int od = this._depth;
				int index = this._colorcount;
				num = ( ( od * iB + iG ) * od + iR ) * index;
				// Writes only when the whole cell fits in the table, so a null table or an offset
				// past the end makes the call do nothing; a fourth byte in the cell is never
				// written here.
				if( index + num <= lut.Count<byte>() )
				{
					lut[num] = ( byte )r;
					this.dbe[num + 1] = ( byte )g;
					this.dbe[num + 2] = ( byte )b;
				}
			}
			return;
		}

		public void GetValue( int iR, int iG, int iB, out byte r, out byte g, out byte b )
		{
			int num;
			byte[] lut = this.dbe;
			if( lut != null )
			{
				int od = this._depth;
				int index = this._colorcount;
				num = ( ( od * iB + iG ) * od + iR ) * index;
				if( index + num <= lut.Count<byte>() )
				{
					r = ( byte )lut[num];
					g = ( byte )this.dbe[num + 1];
					b = ( byte )this.dbe[num + 2];
					return;
				}
			}
			// Reached when the table is null or the cell lies past its end; all three channels
			// come back as 0.
			r = ( byte )0;
			g = ( byte )0;
			b = ( byte )0;
			return;
		}


		public static bool operator ==( GammaArray3D a, GammaArray3D b )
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

		public static bool operator !=( GammaArray3D a, GammaArray3D b )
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

			//	LUT
			XmlSerializer bytesSerializer = new XmlSerializer( typeof( byte[] ) );
			Solvimex.Display.DataType.ValueSerializeTool<byte[]>.Serialize( writer, "LUT", dbe, bytesSerializer ); 

			return;
		}

		public virtual void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}

				XmlSerializer bytesSerializer = new XmlSerializer( typeof( byte[] ) );
				dbe = Solvimex.Display.DataType.ValueSerializeTool<byte[]>.Deserialize( reader, "LUT", bytesSerializer ); 
				// Depth is not stored in XML, so it is taken as the rounded cube root of length /
				// ColorCount and kept only if it reproduces the exact length: 19652 bytes with
				// ColorCount 4 give 4913 cells and depth 17; any other length leaves Depth
				// unchanged.
				if( dbe != null && _colorcount > 0 )
				{
					int cells = dbe.Length / _colorcount;
					int d = ( int )Math.Round( Math.Pow( cells, 1.0 / 3.0 ) );
					if( d * d * d * _colorcount == dbe.Length )
					{
						_depth = d;
					}
				}
				reader.ReadEndElement(); //	GammaArray3D
			}
			return;
		}

		public virtual XmlSchema GetSchema()
		{
			return null;
		}

	}
}
