/*
 * Describes a target display device by its output technology, two EDID identifiers, a friendly
 * name and a device path, with support for copying, comparison and XML round-tripping. The string
 * fields may hold null, but the properties hand out an empty string in that case and a fresh copy
 * otherwise. Equality is decided by the two EDID IDs plus the friendly name only, read through its
 * property. WriteXml and ReadXml handle the five fields in one matching fixed order through
 * ValueSerializeTool.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.InteropServices;

namespace Solvimex.Display.DataType
{
	/// <summary>
	/// CCDデバイス情報を格納するクラス
	/// </summary>
	[Serializable]
	public class TargetDeviceName : ICloneable, IEquatable<TargetDeviceName>, IXmlSerializable
	{
		/// <summary>
		/// 出力デバイスの種類を示す
		/// </summary>
		OutputTechnology outputType;
		/// <summary>
		/// EDIDのメーカーIDを示す
		/// </summary>
		uint edidManufactureId;
		/// <summary>
		/// EDIDのプロダクトコードを示す
		/// </summary>
		uint edidProductCodeId;
		/// <summary>
		/// モニタデバイスのハードウェア名を示す
		/// </summary>
		string monitorFriendlyDeviceName;
		/// <summary>
		/// モニタデバイスのファイル名を示す
		/// </summary>
		string monitorDevicePath;

		/// <summary>
		/// ICloneableインターフェースの実装
		/// </summary>
		/// <returns>クローン</returns>
		object ICloneable.Clone()
		{
			// Delegates to the public Clone so that both routes copy the strings the same way.
			return this.Clone();
		}

		#region プロパティ_メンバの取得[get]及び設定[set]メソッドで構成

		/// <summary>
		/// 出力デバイスの種類を示す
		/// </summary>
		public OutputTechnology OutputType
		{
			get { return this.outputType; }
			set { this.outputType = value; }
		}

		/// <summary>
		/// EDIDのメーカーIDを示す
		/// </summary>
		public uint EdidManufactureId
		{
			get { return this.edidManufactureId; }
			set { this.edidManufactureId = value; }
		}


		/// <summary>
		/// EDIDのプロダクトコードを示す
		/// </summary>
		public uint EdidProductCodeId
		{
			get { return this.edidProductCodeId; }
			set { this.edidProductCodeId = value; }
		}

		/// <summary>
		/// モニタデバイスのハードウェア名を示す
		/// </summary>
		public string MonitorFriendlyDeviceName
		{
			get
			{
				// A null field reads as "", so callers never see null, even after the setter
				// stored null.
				if (this.monitorFriendlyDeviceName == null)
				{
					return "";
				}
				else
				{
					// String.Copy returns a new string instance rather than the stored one.
					return String.Copy(this.monitorFriendlyDeviceName);
				}
			}
			set
			{
				this.monitorFriendlyDeviceName = value;
			}
		}

		/// <summary>
		/// モニタデバイスのファイル名を示す
		/// </summary>
		public string MonitorDevicePath
		{
			get
			{
				if (this.monitorDevicePath == null)
				{
					return "";
				}
				else
				{
					return String.Copy(this.monitorDevicePath);
				}
			}
			set
			{
				this.monitorDevicePath = value;
			}
		}

		#endregion


		#region メソッド_メソッドで構成されるメンバ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="outputtype">出力デバイスの種類</param>
		/// <param name="edidmanid">EDIDのメーカーID</param>
		/// <param name="edidproid">EDIDのプロダクトコード</param>
		/// <param name="monfriendname">モニタデバイスハードウェア名</param>
		/// <param name="mondevpath">モニタデバイスファイル名</param>
		public TargetDeviceName(OutputTechnology outputtype, uint edidmanid, uint edidproid, string monfriendname, string mondevpath)
		{
			this.outputType = outputtype;
			this.edidManufactureId = edidmanid;
			this.edidProductCodeId = edidproid;
			// Null names are left null rather than copied, though the getters still present them
			// as "".
			if (monfriendname != null)
			{
				this.monitorFriendlyDeviceName = String.Copy(monfriendname);
			}
			if (mondevpath != null)
			{
				this.monitorDevicePath = String.Copy(mondevpath);
			}
		}

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public TargetDeviceName()
		{
			// Starts from Unknown and empty strings, unlike the parameterized constructor, which
			// may leave the names null.
			this.outputType = OutputTechnology.Unknown;
			this.monitorDevicePath = String.Empty;
			this.monitorFriendlyDeviceName = String.Empty;
		}

		//以下:override

		/// <summary>
		/// ==演算子オーバーロード
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(TargetDeviceName a, TargetDeviceName b)
		{
			// The object casts keep the null tests from re-entering this operator; two nulls
			// compare equal.
			if ((object)a == null)
			{
				return ((object)b == null);
			}
			if ((object)b == null)
			{
				return false;
			}
			return a.Equals(b);
		}

		/// <summary>
		/// !=演算子オーバーロード
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(TargetDeviceName a, TargetDeviceName b)
		{
			// Uses the same null rules as ==, with the result negated.
			if ((object)a == null)
			{
				return !((object)b == null);
			}
			if ((object)b == null)
			{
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
		public override bool Equals(Object obj)
		{
			// Requires an exact type match, so derived and base instances never compare equal
			// here.
			if ((obj == null) || (this.GetType() != obj.GetType()))
			{
				return false;
			}

			return Equals((TargetDeviceName)obj);
		}

		/// <summary>
		/// otherとクラスが等しいかを返す
		/// 明示指定オブジェクトEqualsメソッドを実装
		/// </summary>
		/// <param name="other">比較クラスオブジェクト</param>
		[return:MarshalAs(UnmanagedType.U1)]
		public virtual bool Equals(TargetDeviceName other)
		{
			if ((Object)other == null)
			{
				return false;
			}

			// The friendly name is compared through its getter, so a null name and "" count as
			// equal. OutputType and MonitorDevicePath are ignored, so two devices that differ only
			// there are equal.
			return (((this.edidManufactureId == other.edidManufactureId) &&
				(this.edidProductCodeId == other.edidProductCodeId) &&
				(this.MonitorFriendlyDeviceName == other.MonitorFriendlyDeviceName)));
		}

		/// <summary>
		/// データ出力
		/// ToStringメソッドをオーバーライド
		/// </summary>
		public override string ToString()
		{
			// For a manufacturer ID of 4660 and a product code of 43981, format "X" gives "1234"
			// and "ABCD", so the text is the output type string followed by ":EDID=1234:ABCD".
			UInt32 epid = this.edidProductCodeId;
			UInt32 emid = this.edidManufactureId;
			return String.Format("{0}:EDID={1}:{2}",
				DataType.OutputType.GetOutputTypeString(this.outputType),
				emid.ToString("X"), epid.ToString("X"));

		}

		/// <summary>
		/// クラスデータコピー
		/// </summary>
		public TargetDeviceName Clone()
		{
			// MemberwiseClone copies the IDs and output type; the strings are then replaced by new
			// copies.
			TargetDeviceName nwobj = (TargetDeviceName)this.MemberwiseClone();
			if (this.monitorFriendlyDeviceName != null)
			{
				// A null friendly name stays null in the clone.
				nwobj.monitorFriendlyDeviceName = String.Copy(((this.monitorFriendlyDeviceName != null) ? (this.monitorFriendlyDeviceName) : ""));
			}
			// A null device path becomes "" in the clone, so the raw field can differ from the
			// original even though both getters return "".
			nwobj.monitorDevicePath = String.Copy(((this.monitorDevicePath != null) ? (this.monitorDevicePath) : ""));
			return nwobj;
		}


		#endregion

		#region IXmlSerializable メンバ

		/// <summary>
		/// XmlSchemaAttribute属性で指定したスキーマ定義ファイルを取得する
		/// </summary>
		/// <returns>スキーマ定義情報</returns>
		public virtual System.Xml.Schema.XmlSchema GetSchema()
		{
			return (null);
		}

		/// <summary>
		/// XMLデータ書出し
		/// </summary>
		/// <param name="writer">Xmlライター</param>
		public virtual void WriteXml(System.Xml.XmlWriter writer)
		{
			XmlSerializer outpututype_Serializer = new XmlSerializer(typeof(OutputTechnology));
			XmlSerializer uint_Serializer = new XmlSerializer(typeof(UInt32));
			XmlSerializer string_Serializer = new XmlSerializer(typeof(String));

			// The raw fields are written rather than the getters, so a null name is passed to
			// ValueSerializeTool as null.
			ValueSerializeTool<OutputTechnology>.Serialize(writer, "OutputType", this.outputType, outpututype_Serializer);
			ValueSerializeTool<UInt32>.Serialize(writer, "EdidManufactureId", this.edidManufactureId, uint_Serializer);
			ValueSerializeTool<UInt32>.Serialize(writer, "EdidProductCodeId", this.edidProductCodeId, uint_Serializer);
			ValueSerializeTool<String>.Serialize(writer, "MonitorFriendlyDeviceName", this.monitorFriendlyDeviceName, string_Serializer);
			ValueSerializeTool<String>.Serialize(writer, "MonitorDevicePath", this.monitorDevicePath, string_Serializer);
		}

		/// <summary>
		/// XMLデータ読込み
		/// </summary>
		/// <param name="reader">Xmlリーダー</param>
		public virtual void ReadXml(System.Xml.XmlReader reader)
		{
			// An empty wrapper element leaves every field as it was.
			if (!(reader.IsEmptyElement))
			{
				//Element指定がなければ、何もしない
				if (reader.Read() == false)
				{
					// Read steps from the wrapper's start tag to its first child; false means the
					// input ended there.
					throw new XmlException("Error in Deserialization");
				}

				XmlSerializer outpututype_Serializer = new XmlSerializer(typeof(OutputTechnology));
				XmlSerializer uint_Serializer = new XmlSerializer(typeof(UInt32));
				XmlSerializer string_Serializer = new XmlSerializer(typeof(String));

				this.outputType = ValueSerializeTool<OutputTechnology>.Deserialize(reader, "OutputType", outpututype_Serializer);
				this.edidManufactureId = ValueSerializeTool<UInt32>.Deserialize(reader, "EdidManufactureId", uint_Serializer);
				this.edidProductCodeId = ValueSerializeTool<UInt32>.Deserialize(reader, "EdidProductCodeId", uint_Serializer);
				// The strings are stored exactly as the deserializer returns them, without a copy.
				this.monitorFriendlyDeviceName = ValueSerializeTool<String>.Deserialize(reader, "MonitorFriendlyDeviceName", string_Serializer);
				this.monitorDevicePath = ValueSerializeTool<String>.Deserialize(reader, "MonitorDevicePath", string_Serializer);
				// Consumes the wrapper's end tag, leaving the reader after this object.
				reader.ReadEndElement();
			}
		}

		#endregion
	}
}
