/*
 * Describes an integer rectangle by its left, top, right and bottom edges and keeps width and
 * height cached as the absolute distances between them. Each edge setter recomputes the matching
 * cached size, and X and Y behave the same as Left and Top. The XML form holds Left, Top, Width
 * and Height, from which ReadXml rebuilds Right and Bottom.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.DataType
{
	[Serializable]
	public partial struct Rect:IXmlSerializable
	{
		private int _left;
		private int _right;
		private int _top;
		private int _bottom;
		private int _width;
		private int _height;

		/// <summary>
		/// Recomputes the cached width from the current left and right edges; calcHeight does the
		/// same for height.
		/// </summary>
		private void calcWidth()
		{
			_width = ( int )Math.Abs( _right - _left );
		}

		private void calcHeight()
		{
			_height = ( int )Math.Abs( _bottom - _top );
		}

		public int X
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
				_width = ( int )Math.Abs( _right - ( int )value );
			}
		}
		
		/// <summary>
		/// Uses integer division on the cached width, so a rectangle starting at 10 with width 5
		/// has MidX 12.
		/// </summary>
		public int MidX
		{
			get
			{
				return _width / 2 + _left;
			}
		}

		public int Left
		{
			get
			{
				return _left;
			}
			set
			{
				_left = value;
				_width = ( int )Math.Abs( _right - ( int )value );
			}
		}
		public int Right
		{
			get
			{
				return _right;
			}
			set
			{
				_right = value;
				_width = ( int )Math.Abs( ( int )value - _left );
			}
		}
		
		public int Width
		{
			get
			{
				return _width;
			}
		}
		public int Y
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
				_height = ( int )Math.Abs( _bottom - ( int )value );
			}
		}
		public int MidY
		{
			get
			{
				return _height / 2 + _top;
			}
		}
		public int Top
		{
			get
			{
				return _top;
			}
			set
			{
				_top = value;
				_height = ( int )Math.Abs( _bottom - ( int )value );
			}
		}
		public int Bottom
		{
			get
			{
				return _bottom;
			}
			set
			{
				_bottom = value;
				_height = ( int )Math.Abs( ( int )value - _top );
			}
		}
		public int Height
		{
			get
			{
				return _height;
			}
		}

		/// <summary>
		/// Right and bottom come from xx + width and yy + height; Rect(10, 20, 100, 50) gives right
		/// 110, bottom 70, MidX 60 and MidY 45.
		/// </summary>
		public Rect( int xx, int yy, int width, int height )
		{
			_left = xx;
			_top = yy;
			int right = ( int )( xx + width );
			_right = right;
			_bottom = ( int )( yy + height );

			_width = ( int )Math.Abs( right - ( int )xx );
			_height = ( int )Math.Abs( _bottom - _top );
			return;
		}
		
		public static bool op_Inequality( ValueType a, ValueType b ) { return !op_Equality( a, b ); }
		
		/// <summary>
		/// Right and Bottom are not written; ReadXml derives them from Left plus Width and Top plus
		/// Height.
		/// </summary>
		public void WriteXml( XmlWriter writer )
		{
			XmlSerializer intSerializer = new XmlSerializer( typeof( int ) );

			writer.WriteStartElement( "Left" );
			intSerializer.Serialize( writer, _left );
			writer.WriteEndElement();	//	Left

			writer.WriteStartElement( "Top" );
			intSerializer.Serialize( writer, _top );
			writer.WriteEndElement();	//	Top

			writer.WriteStartElement( "Width" );
			intSerializer.Serialize( writer, _width );
			writer.WriteEndElement();

			writer.WriteStartElement( "Height" );
			intSerializer.Serialize( writer, _height );
			writer.WriteEndElement();

			return;
		}

		/// <summary>
		/// Reads the four numbers in WriteXml's order, sets right and bottom from them and
		/// recomputes both sizes from those edges; an empty element leaves every field unchanged.
		/// </summary>
		public void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}

				XmlSerializer intserializer = new XmlSerializer( typeof( int ) );

				int widthW = 0;
				int heightW = 0;
				int rightW = 0;
				int bottomW = 0;

				this._left = ValueSerializeTool<int>.Deserialize( reader, "Left", intserializer );
				this._top = ValueSerializeTool<int>.Deserialize( reader, "Top", intserializer );

				widthW = ValueSerializeTool<int>.Deserialize(reader, "Width", intserializer);
				this._width = widthW;
				heightW = ValueSerializeTool<int>.Deserialize(reader,"Height", intserializer);
				this._height = heightW;

				int start = this._left;

				rightW = widthW + start;
				bottomW = this._top + heightW;
				this._right = rightW;
				this._bottom = bottomW;
				this._width = Math.Abs(rightW - start);
				this._height = Math.Abs(bottomW - this._top);

				reader.ReadEndElement();	//	Rect
			}
			return;
		}

		public XmlSchema GetSchema()
		{
			return null;
		}


	}
}
