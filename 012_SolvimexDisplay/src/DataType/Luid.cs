/*
 * Pairs an unsigned high part with a signed low part, formats them as hexadecimal text and writes
 * them to XML as a High element followed by a Low element, which ReadXml reads back in that order.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Solvimex.Display.DataType
{
	[Serializable]
	public partial struct Luid:IXmlSerializable
	{
		private uint _highPart;
		private int _lowPart;

		public uint HighPart
		{
			get
			{
				return _highPart;
			}
		}
		public int LowPart
		{
			get
			{
				return _lowPart;
			}
		}

		public Luid( uint h, int l )
		{
			this._highPart = h;
			this._lowPart = l;
			return;
		}
		/// <summary>
		/// Negates op_Equality for the same two values.
		/// </summary>
		public static bool op_Inequality( ValueType a, ValueType b ) { return !op_Equality( a, b ); }
		/// <summary>
		/// Each part prints in uppercase hexadecimal without padding, so high 0 and low 0x1A2B give
		/// "0,1A2B", and a negative low part shows its two's-complement digits, so -1 prints as
		/// FFFFFFFF.
		/// </summary>
		public override string ToString()
		{
			uint high = _highPart;
			int low = _lowPart;
			return string.Format( "{0},{1}", high.ToString( "X" ), low.ToString( "X" ) );
		}

		public void WriteXml( XmlWriter writer )
		{
			XmlSerializer uintSerializer = new XmlSerializer( typeof( uint ) );

			writer.WriteStartElement( "High" );
			uintSerializer.Serialize( writer, this._highPart );
			writer.WriteEndElement();	//	High

			XmlSerializer intSerializer = new XmlSerializer( typeof( int ) );

			writer.WriteStartElement( "Low" );
			intSerializer.Serialize( writer, this._lowPart );
			writer.WriteEndElement();	//	Low

			return;
		}

		/// <summary>
		/// An empty element leaves both parts unchanged.
		/// </summary>
		public void ReadXml( XmlReader reader )
		{
			if( !reader.IsEmptyElement )
			{
				if( !reader.Read() )
				{
					throw ( new XmlException( "Error in Deserialization" ) );
				}

				XmlSerializer uintSerializer = new XmlSerializer( typeof( uint ) );
				this._highPart = ValueSerializeTool<uint>.Deserialize( reader, "High", uintSerializer );

				XmlSerializer intSerializer = new XmlSerializer( typeof( int ) );
				this._lowPart = ValueSerializeTool<int>.Deserialize( reader, "Low", intSerializer );

				reader.ReadEndElement();	//	Luid
			}
			return;
		}

		public XmlSchema GetSchema()
		{
			return null;
		}
	}
}
