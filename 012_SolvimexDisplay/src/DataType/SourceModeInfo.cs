/*
 * Holds one source mode, made of a width, height, pixel format, desktop position and grid, as a
 * mutable value that can be copied, compared field by field, and written to or read from XML.
 * Equality covers all five fields, and the == and != operators route through Equals once they have
 * dealt with null operands. WriteXml and ReadXml use ValueSerializeTool with one XmlSerializer per
 * field type. Both walk the elements in the same fixed order: PixelFormat, Width, Height,
 * Position, Grid. That order differs from the field order, so the two methods must be changed
 * together.
 */
using System;
using System.Xml.Serialization;
using System.Xml;


namespace Solvimex.Display.DataType 
{
	/// <summary>
	/// 入力ソースモードのデータ型を表現するクラス
	/// </summary>
	[Serializable]
	public class SourceModeInfo : ICloneable, IEquatable<SourceModeInfo>,IXmlSerializable
	{
		#region メンバ
		/// <summary>
		/// ビデオ出力の表示ウィンドウの幅を格納する
		/// </summary>
		private UInt32 width;

		/// <summary>
		/// ビデオ出力の表示ウィンドウの高さを格納する
		/// </summary>
		private UInt32 height;
		/// <summary>
		/// ビデオ出力の表示ウィンドウの色を格納する
		/// </summary>
		private ColorFormat pixelFormat;
		/// <summary>
		/// デスクトップ上でビデオ出力の表示ウィンドウの左上隅の座標を格納する
		/// </summary>
		private PointL position;

		/// <summary>
		/// ソースグリッド配列
		/// </summary>
		private PointL grid;

		#endregion

		#region ICloneableインターフェースの実装

		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		object ICloneable.Clone()
		{
			return ((SourceModeInfo)MemberwiseClone());
		}

		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		public SourceModeInfo Clone()
		{
			// Copies all five fields by MemberwiseClone and gives no field a separate copy, so any
			// field of reference type would be shared between the original and the clone.
			return ((SourceModeInfo)MemberwiseClone());
		}

		#endregion

		#region IEquatableインターフェイスの実装

		/// <summary>
		/// 入力ソースモードがaの幅を表わす
		/// </summary>
		public UInt32 Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}

		}
		/// <summary>
		/// 入力ソースモードがaの高さを表わす
		/// </summary>
		public UInt32 Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}

		}
		/// <summary>
		/// 入力ソースモードがaのピクセルフォーマットを表わす
		/// </summary>
		public ColorFormat PixelFormat
		{
			get
			{
				return this.pixelFormat;
			}
			set
			{
				this.pixelFormat = value;
			}

		}
		/// <summary>
		/// 入力ソースモードがaのポジションを表わす
		/// </summary>
		public PointL Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}
		/// <summary>
		/// 入力ソースモードがaのグリッドを表わす
		/// </summary>
		public PointL Grid
		{
			get
			{
				return this.grid;
			}
			set
			{
				this.grid = value;
			}
		}
		#endregion


		#region メソッド_メソッドで構成されるメンバ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="w">width</param>
		/// <param name="h">height</param>
		/// <param name="c">pixel format</param>
		/// <param name="p">position</param>
		/// <param name="g">grid</param>
		public SourceModeInfo(UInt32 w, UInt32 h, ColorFormat c, PointL p, PointL g)
		{
			this.width = w;
			this.height = h;
			this.pixelFormat = c;
			this.position = p;
			this.grid = g;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="w">width</param>
		/// <param name="h">height</param>
		/// <param name="c">pixel format</param>
		/// <param name="p">position</param>
		public SourceModeInfo(UInt32 w, UInt32 h, ColorFormat c, PointL p)
		{
			this.width = w;
			this.height = h;
			this.pixelFormat = c;
			this.position = p;
			// The four-argument form sets the grid to (0, 0) explicitly rather than leaving it at
			// its default value.
			PointL gd = new PointL(0, 0);
			this.grid = gd;

		}
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public SourceModeInfo()
		{
		}

		//以下:override
		
		/// <summary>
		/// ==演算子オーバーロード
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool operator ==(SourceModeInfo a, SourceModeInfo b)
		{
			// Casting to object forces a reference comparison with null, because comparing the
			// operands directly would call this operator again and recurse. Two nulls are equal,
			// and one null against a non-null is not.
			if ((object)a == null)
			{
				return ((object)b == null);
			}
			if ((object)b == null)
			{
				return false;
			}

			return (a.Equals(b));
		}

		/// <summary>
		/// !=演算子オーバーロード
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool operator !=(SourceModeInfo a, SourceModeInfo b)
		{
			// Mirrors ==: null against null gives false, null against non-null gives true, and
			// otherwise the result is the negation of Equals.
			if ((object)a == null)
			{
				return !((object)b == null);
			}
			if ((object)b == null)
			{
				return true;
			}

			return !(a.Equals(b));
		}

		/// <summary>
		/// objがクラスと等しいかを返す
		/// Equalメソッドをオーバライド
		/// </summary>
		/// <param name="obj">オブジェクトA</param>
		/// <returns>objとクラスが等しい場合true、異なる場合はfalse</returns>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Equals(Object obj)
		{
			// The exact-type check means an instance of a derived class never equals a base-class
			// instance through this overload, even with identical fields.
			if ((obj == null) || (this.GetType() != obj.GetType()))
			{
				return false;
			}

			return Equals((SourceModeInfo)obj);
		}

		/// <summary>
		/// otherとクラスが等しいかを返す
		/// 明示指定オブジェクトEqualsメソッドを実装
		/// </summary>
		/// <param name="other">比較クラスオブジェクト</param>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual bool Equals(SourceModeInfo other)
		{
			if ((Object)other == null)
			{
				return false;
			}

			// All five fields must match; the PixelFormat, Position and Grid properties on this
			// side return the same fields that are read directly on the other side.
			return ((this.width == other.width) && (this.height == other.height) && (this.PixelFormat == other.pixelFormat)
				&& (this.Position == other.position) && (this.Grid == other.grid));
		}

		/// <summary>
		/// ColorName プロパティ
		/// </summary>
		public string ColorName
		{
			get
			{
				return DataType.OutputType.GetColorString(this.PixelFormat);
			}
		}

		/// <summary>
		/// データ出力
		/// ToStringメソッドをオーバーライド
		/// </summary>
		public override string ToString()
		{
			// For a width of 1920 and a height of 1080 this yields "(1920x1080x" followed by the
			// color text and the position's ToString, then ")". The grid is not part of the text.
			return String.Format("({0}x{1}x{2}{3})", this.width, this.height, DataType.OutputType.GetColorString(this.pixelFormat), this.position.ToString());
		}

#endregion

		#region IXmlSerializable メンバ

		/// <summary>
		/// XmlSchemaAttribute属性で指定したスキーマ定義ファイルを取得する
		/// </summary>
		/// <returns>スキーマ定義情報</returns>
		public virtual System.Xml.Schema.XmlSchema GetSchema()
		{
			// Returning null is what IXmlSerializable expects when no schema is provided.
			return (null);
		}

		/// <summary>
		/// XMLデータ書出し
		/// </summary>
		/// <param name="writer">Xmlライター</param>
		public virtual void WriteXml(System.Xml.XmlWriter writer)
		{
			// A fresh serializer is built for each value type on every call, and one serializer is
			// shared by all fields of that type.
			XmlSerializer colorformat_Serializer = new XmlSerializer(typeof(ColorFormat));
			XmlSerializer int_serializer = new XmlSerializer(typeof(UInt32));
			XmlSerializer point_serializer = new XmlSerializer(typeof(PointL));
			PointL pointd = new PointL() ;

			// Elements are written in this order, and ReadXml asks for exactly the same names in
			// the same order.
			ValueSerializeTool<ColorFormat>.Serialize(writer, "PixelFormat", this.pixelFormat, colorformat_Serializer);
			ValueSerializeTool<UInt32>.Serialize(writer, "Width", this.width, int_serializer);
			ValueSerializeTool<UInt32>.Serialize(writer, "Height", this.height, int_serializer);
			pointd = this.position;
			ValueSerializeTool<PointL>.Serialize(writer, "Position", pointd, point_serializer);
			pointd = this.grid;
			ValueSerializeTool<PointL>.Serialize(writer, "Grid", pointd, point_serializer);
		}

		/// <summary>
		/// XMLデータ読込み
		/// </summary>
		/// <param name="reader">Xmlリーダー</param>
		public virtual void ReadXml(System.Xml.XmlReader reader)
		{
			PointL pointd = new PointL() ;

			// For an empty element such as <SourceModeInfo/>, nothing is read and every field
			// keeps the value it already had.
			if (!(reader.IsEmptyElement))
			{
				//Element指定がなければ、何もしない
				if (reader.Read() == false)
				{
					// Read moves from the wrapper's start tag to its first child; false means the
					// input ended there.
					throw new XmlException("Error in Deserialization");
				}

				XmlSerializer colorformat_Serializer = new XmlSerializer(typeof(ColorFormat));
				XmlSerializer int_serializer = new XmlSerializer(typeof(UInt32));
				XmlSerializer point_serializer = new XmlSerializer(typeof(PointL));

				this.pixelFormat = ValueSerializeTool<ColorFormat>.Deserialize(reader, "PixelFormat", colorformat_Serializer);
				this.width = ValueSerializeTool<UInt32>.Deserialize(reader, "Width", int_serializer);
				this.height = ValueSerializeTool<UInt32>.Deserialize(reader, "Height", int_serializer);
				pointd= ValueSerializeTool<PointL>.Deserialize(reader, "Position", point_serializer);
				this.position =pointd;
				pointd = ValueSerializeTool<PointL>.Deserialize(reader, "Grid", point_serializer);
				this.grid = pointd;
				// Consumes the wrapper's end tag, leaving the reader just after this object for
				// the caller.
				reader.ReadEndElement();
			}
		}


		#endregion
	}
}
