/*
 * Holds one target display mode: pixel rate, horizontal and vertical sync frequencies, active and
 * total sizes, video standard and scanline ordering. It also carries a colors block, a gamma table
 * and a 3D gamma table, each table with its own use flag. Both constructors create empty color and
 * gamma objects with both flags off, so those references start non-null. Clone copies the scalar
 * fields by MemberwiseClone and then clones the three table objects so the copy does not share
 * them. Equals compares all twelve fields, and WriteXml and ReadXml move them through
 * ValueSerializeTool in one fixed element order that both methods must share.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml;
using Solvimex.Display.Color.DataType;


namespace Solvimex.Display.DataType {
	/// <summary>
	/// ターゲットモードのデータ型を表現するクラス
	/// </summary>
	[Serializable]
	public class TargetModeInfo : ICloneable, IEquatable<TargetModeInfo>, IXmlSerializable {
		#region メンバ
		/// <summary>
		/// ターゲットモードの1秒当たりのピクセル数を格納する
		/// </summary>
		private Int64 pixelRate;

		/// <summary>
		/// ターゲットモードの同期周波数を格納する
		/// </summary>
		private Rational hsyncFreq;

		/// <summary>
		/// ターゲットモードのリフレッシュレートを格納する
		/// </summary>
		private Rational vsyncFreq;

		/// <summary>
		/// ターゲットモードのアクティブ領域の高さと幅を格納する
		/// </summary>
		private Region2D activeSize;

		/// <summary>
		/// ターゲットモードの総ディスプレイ領域の高さと幅を格納する
		/// </summary>
		private Region2D totalSize;

		/// <summary>
		/// ターゲットモードのビデオ規格を格納する
		/// </summary>
		private UInt32 videoStandard;

		/// <summary>
		/// ターゲットモードのスキャンライン順序を格納する
		/// </summary>
		private ScanlineOrdering scanLineOrdering;

		/// <summary>
		/// 原色・白色バッファ
		/// </summary>
		private ColorsData colors;

		/// <summary>
		/// ガンマテーブルバッファ
		/// </summary>
		private GammaArray gammaTable;

		/// <summary>
		/// 書き込みにガンマテーブル使用フラグ
		/// </summary>
		private bool isUseGammaTable;

		/// <summary>
		/// ガンマテーブルバッファ
		/// </summary>
		private GammaArray3D gamma3DTable;

		/// <summary>
		/// 書き込みにガンマテーブル使用フラグ
		/// </summary>
		private bool isUseGamma3DTable;

		#endregion

		#region ICloneableインターフェースの実装

		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		object ICloneable.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		public TargetModeInfo Clone() {
			// MemberwiseClone copies every field as it stands, including the Rational and Region2D
			// values. Only the three table objects are then replaced by the results of their own
			// Clone.
			TargetModeInfo nwobj = (TargetModeInfo)this.MemberwiseClone();
			// A null table stays null in the clone instead of Clone being called on it; the
			// setters allow these to be set to null.
			if ((object)this.colors != null) {
				nwobj.colors = this.colors.Clone();
			}
			if ((object)this.gammaTable != null) {
				nwobj.gammaTable = this.gammaTable.Clone();
			}
			if ((object)this.gamma3DTable != null) {
				nwobj.gamma3DTable = this.gamma3DTable.Clone();
			}
			return nwobj;
		}

		#endregion

		#region IEquatableインターフェイスの実装

		/// <summary>
		/// ターゲットモードがaの1秒当たりのピクセル数を表わす
		/// </summary>
		public Int64 PixelRate {
			get {
				return this.pixelRate;
			}
			set {
				this.pixelRate = value;
			}

		}

		/// <summary>
		/// ターゲットモードがaの同期周波数を表わす
		/// </summary>
		public Rational hSyncFreq {
			get {
				return this.hsyncFreq;
			}
			set {
				this.hsyncFreq = value;
			}
		}

		/// <summary>
		/// ターゲットモードがaのリフレッシュレートを表わす
		/// </summary>
		public Rational vSyncFreq {
			get {
				return this.vsyncFreq;
			}
			set {
				this.vsyncFreq = value;
			}
		}

		/// <summary>
		/// ターゲットモードがaのアクティブ領域の高さと幅を表わす
		/// </summary>
		public Region2D ActiveSize {
			get {
				return this.activeSize;
			}
			set {
				this.activeSize = value;
			}
		}

		/// <summary>
		/// ターゲットモードがa総ディスプレイ領域の高さと幅を表わす
		/// </summary>
		public Region2D TotalSize {
			get {
				return this.totalSize;
			}
			set {
				this.totalSize = value;
			}
		}

		/// <summary>
		/// ターゲットモードがaのビデオ規格を表わす
		/// </summary>
		public UInt32 VideoStandard {
			get {
				return this.videoStandard;
			}
			set {
				this.videoStandard = value;
			}
		}

		/// <summary>
		/// ターゲットモードがaのスキャンライン順序を格納する
		/// </summary>
		public ScanlineOrdering ScanLineOrdering {
			get {
				return this.scanLineOrdering;
			}
			set {
				this.scanLineOrdering = value;
			}
		}

		/// <summary>
		/// 原色・白色情報
		/// </summary>
		public ColorsData Colors {
			get {
				return this.colors;
			}
			set {
				this.colors = value;
			}
		}

		/// <summary>
		/// ガンマテーブル
		/// </summary>
		public GammaArray GammaTable {
			get {
				return this.gammaTable;
			}
			set {
				this.gammaTable = value;
			}
		}

		/// <summary>
		/// ガンマテーブル使用フラグ
		/// </summary>
		public bool IsUseGammaTable {
			// MarshalAs U1 makes the flag marshal as a single byte when crossing to unmanaged
			// code.
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return this.isUseGammaTable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				this.isUseGammaTable = value;
			}
		}

		/// <summary>
		/// ガンマテーブル(3D)
		/// </summary>
		public GammaArray3D Gamma3DTable {
			get {
				return this.gamma3DTable;
			}
			set {
				this.gamma3DTable = value;
			}
		}

		/// <summary>
		/// ガンマテーブル(3D)使用フラグ
		/// </summary>
		public bool IsUseGamma3DTable {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return this.isUseGamma3DTable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				this.isUseGamma3DTable = value;
			}
		}

		#endregion

		#region メソッド_メソッドで構成されるメンバ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="pr">pixelrate</param>
		/// <param name="hsync">hsync</param>
		/// <param name="vsync">vsync</param>
		/// <param name="active">active</param>
		/// <param name="total">total</param>
		/// <param name="vs">video_standard</param>
		/// <param name="slo">screenline_order</param>
		public TargetModeInfo(Int64 pr, Rational hsync, Rational vsync, Region2D active, Region2D total, UInt32 vs, ScanlineOrdering slo) {
			// This constructor takes the timing fields only. The colors and gamma objects start
			// empty and both flags start off, the same as in the default constructor.
			this.pixelRate = pr;
			this.hsyncFreq = hsync;
			this.vsyncFreq = vsync;
			this.activeSize = active;
			this.totalSize = total;
			this.videoStandard = vs;
			this.scanLineOrdering = slo;
			this.colors = new ColorsData();
			this.gammaTable = new GammaArray();
			this.gamma3DTable = new GammaArray3D();
			this.isUseGammaTable = false;
			this.isUseGamma3DTable = false;
		}


		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public TargetModeInfo() {
			// The timing fields stay at their type defaults here; for example, the pixel rate and
			// video standard are 0.
			this.colors = new ColorsData();
			this.gammaTable = new GammaArray();
			this.gamma3DTable = new GammaArray3D();
			this.isUseGammaTable = false;
			this.isUseGamma3DTable = false;
		}

		//以下:override

		/// <summary>
		/// ==演算子オーバーロード
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(TargetModeInfo a, TargetModeInfo b) {
			// The object casts avoid recursing into this operator; two nulls are equal, and one
			// null against a non-null is not.
			if ((object)a == null) {
				return ((object)b == null);
			}
			if ((object)b == null) {
				return false;
			}
			return a.Equals(b);
		}

		/// <summary>
		/// !=演算子オーバーロード
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(TargetModeInfo a, TargetModeInfo b) {
			// Uses the same null rules as ==, negated.
			if ((object)a == null) {
				return !((object)b == null);
			}
			if ((object)b == null) {
				return true;
			}
			return !a.Equals(b);
		}

		/// <summary>
		/// objがクラスと等しいかを返す
		/// Equalメソッドをオーバライド
		/// </summary>
		/// <param name="obj">オブジェクトA</param>
		/// <returns>objとクラスが等しい場合true、異なる場合はfalse</returns>

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Equals(Object obj) {
			// Requires an exact type match, so a derived instance never equals a base one through
			// this overload.
			if ((obj == null) || (this.GetType() != obj.GetType())) {
				return false;
			}
			return Equals((TargetModeInfo)obj);
		}

		/// <summary>
		/// otherとクラスが等しいかを返す
		/// 明示指定オブジェクトEqualsメソッドを実装
		/// </summary>
		/// <param name="other">比較クラスオブジェクト</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Equals(TargetModeInfo other) {
			if ((Object)other == null) {
				return false;
			}
			// && stops at the first mismatch, so the timing fields and flags are checked before
			// the colors and gamma objects. Those objects are compared with ==, so the result
			// depends on how ColorsData, GammaArray and GammaArray3D define that operator. Flags
			// and tables are compared independently, so two modes with identical tables but
			// different use flags are unequal.
			return ((this.pixelRate == other.pixelRate) && (this.hsyncFreq == other.hsyncFreq)
				&& (this.vsyncFreq == other.vsyncFreq) && (this.activeSize == other.activeSize)
				 && (this.totalSize == other.totalSize) && (this.videoStandard == other.videoStandard)
				&& (this.scanLineOrdering == other.scanLineOrdering) && (this.isUseGammaTable == other.isUseGammaTable) && (this.isUseGamma3DTable == other.isUseGamma3DTable) && (this.colors == other.colors)
				&& (this.gammaTable == other.gammaTable) && (this.gamma3DTable == other.gamma3DTable));
		}

		#endregion

		#region IXmlSerializable メンバ

		/// <summary>
		/// XmlSchemaAttribute属性で指定したスキーマ定義ファイルを取得する
		/// </summary>
		/// <returns>スキーマ定義情報</returns>
		public virtual System.Xml.Schema.XmlSchema GetSchema() {
			// No schema is provided; IXmlSerializable expects null in that case.
			return (null);
		}

		/// <summary>
		/// XMLデータ書出し
		/// </summary>
		/// <param name="writer">Xmlライター</param>
		public virtual void WriteXml(System.Xml.XmlWriter writer) {
			// Nine serializers, one per value type, are built on every call.
			XmlSerializer int64_Serializer = new XmlSerializer(typeof(Int64));
			XmlSerializer rational_Serializer = new XmlSerializer(typeof(Rational));
			XmlSerializer region_Serializer = new XmlSerializer(typeof(Region2D));
			XmlSerializer uint_serializer = new XmlSerializer(typeof(UInt32));
			XmlSerializer scanlineord_Serializer = new XmlSerializer(typeof(ScanlineOrdering));
			XmlSerializer clrdata_Serializer = new XmlSerializer(typeof(ColorsData));
			XmlSerializer gmdata_Serializer = new XmlSerializer(typeof(GammaArray));
			XmlSerializer gm3ddata_Serializer = new XmlSerializer(typeof(GammaArray3D));
			XmlSerializer bool_Serializer = new XmlSerializer(typeof(bool));
			Rational domRational = new Rational();
			Region2D domRgn2d = new Region2D();

			// Elements are written in this order: PixelRate, hSyncFreq, vSyncFreq, ActiveSize,
			// TotalSize, VideoStandard, ScanLineOrdering, the two flags, then Colors, GammaTable
			// and Gamma3DTable. ReadXml reads the same names in this same order.
			ValueSerializeTool<Int64>.Serialize(writer, "PixelRate", this.pixelRate, int64_Serializer);
			domRational = this.hsyncFreq;
			ValueSerializeTool<Rational>.Serialize(writer, "hSyncFreq", domRational, rational_Serializer);
			domRational = this.vsyncFreq;
			ValueSerializeTool<Rational>.Serialize(writer, "vSyncFreq", domRational, rational_Serializer);
			domRgn2d = this.activeSize;
			ValueSerializeTool<Region2D>.Serialize(writer, "ActiveSize", domRgn2d, region_Serializer);
			domRgn2d = this.totalSize;
			ValueSerializeTool<Region2D>.Serialize(writer, "TotalSize", domRgn2d, region_Serializer);
			ValueSerializeTool<UInt32>.Serialize(writer, "VideoStandard", this.videoStandard, uint_serializer);
			ValueSerializeTool<ScanlineOrdering>.Serialize(writer, "ScanLineOrdering", this.scanLineOrdering, scanlineord_Serializer);
			// Both flags are written before the tables, which differs from the field order in the
			// class, and ReadXml follows the written order.
			ValueSerializeTool<bool>.Serialize(writer, "IsUseGammaTable", this.isUseGammaTable, bool_Serializer);
			ValueSerializeTool<bool>.Serialize(writer, "IsUseGamma3DTable", this.isUseGamma3DTable, bool_Serializer);
			ValueSerializeTool<ColorsData>.Serialize(writer, "Colors", this.colors, clrdata_Serializer);
			ValueSerializeTool<GammaArray>.Serialize(writer, "GammaTable", this.gammaTable, gmdata_Serializer);
			// The tables are written whatever the flags say, so an unused table is still saved.
			ValueSerializeTool<GammaArray3D>.Serialize(writer, "Gamma3DTable", this.gamma3DTable, gm3ddata_Serializer);
		}

		/// <summary>
		/// XMLデータ読込み
		/// </summary>
		/// <param name="reader">Xmlリーダー</param>
		public virtual void ReadXml(System.Xml.XmlReader reader) {
			Rational domRational = new Rational();
			Region2D domRgn2d = new Region2D();

			// For an empty element nothing is read, and every field keeps its current value,
			// including the empty tables the constructor made.
			if (!(reader.IsEmptyElement)) {
				//Element指定がなければ、何もしない
				if (reader.Read() == false) {
					// Read moves from the wrapper's start tag to its first child; false means the
					// input ended there.
					throw new XmlException("Error in Deserialization");
				}

				XmlSerializer int64_Serializer = new XmlSerializer(typeof(Int64));
				XmlSerializer rational_Serializer = new XmlSerializer(typeof(Rational));
				XmlSerializer region_Serializer = new XmlSerializer(typeof(Region2D));
				XmlSerializer uint_serializer = new XmlSerializer(typeof(UInt32));
				XmlSerializer scanlineord_Serializer = new XmlSerializer(typeof(ScanlineOrdering));
				XmlSerializer clrdata_Serializer = new XmlSerializer(typeof(ColorsData));
				XmlSerializer gmdata_Serializer = new XmlSerializer(typeof(GammaArray));
				XmlSerializer gm3ddata_Serializer = new XmlSerializer(typeof(GammaArray3D));
				XmlSerializer bool_Serializer = new XmlSerializer(typeof(bool));

				// Fields are read in the order WriteXml wrote them, each one replacing the stored
				// value outright.
				this.pixelRate = ValueSerializeTool<Int64>.Deserialize(reader, "PixelRate", int64_Serializer);
				domRational = ValueSerializeTool<Rational>.Deserialize(reader, "hSyncFreq", rational_Serializer);
				this.hsyncFreq = domRational;
				domRational = ValueSerializeTool<Rational>.Deserialize(reader, "vSyncFreq", rational_Serializer);
				this.vsyncFreq = domRational;
				domRgn2d = ValueSerializeTool<Region2D>.Deserialize(reader, "ActiveSize", region_Serializer);
				this.activeSize = domRgn2d;
				domRgn2d = ValueSerializeTool<Region2D>.Deserialize(reader, "TotalSize", region_Serializer);
				this.totalSize = domRgn2d;
				this.videoStandard = ValueSerializeTool<UInt32>.Deserialize(reader, "VideoStandard", uint_serializer);
				this.scanLineOrdering = ValueSerializeTool<ScanlineOrdering>.Deserialize(reader, "ScanLineOrdering", scanlineord_Serializer);
				this.isUseGammaTable = ValueSerializeTool<bool>.Deserialize(reader, "IsUseGammaTable", bool_Serializer);
				this.isUseGamma3DTable = ValueSerializeTool<bool>.Deserialize(reader, "IsUseGamma3DTable", bool_Serializer);
				// The deserialized objects replace the ones the constructor created rather than
				// filling them in.
				this.colors = ValueSerializeTool<ColorsData>.Deserialize(reader, "Colors", clrdata_Serializer);
				this.gammaTable = ValueSerializeTool<GammaArray>.Deserialize(reader, "GammaTable", gmdata_Serializer);
				this.gamma3DTable = ValueSerializeTool<GammaArray3D>.Deserialize(reader, "Gamma3DTable", gm3ddata_Serializer);
				// Consumes the wrapper's end tag, leaving the reader after this object.
				reader.ReadEndElement();
			}
		}
		#endregion
	}
}
