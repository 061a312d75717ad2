/*
 * Holds the settings of one display path: source and target IDs, whether the target is available,
 * the adapter device path, the output connector with an optional alias and a display-name
 * override, rotation, scaling, scan line ordering, refresh rate, and source mode, target mode and
 * target device objects. Clone and the full constructor give the instance its own mode and device
 * objects by cloning them. The parameterless constructor creates empty ones, so deserialization
 * and cloning start from objects rather than null. GetOutputConnector and OutputConnectorName use
 * a single flag to choose between the alias and the raw connector. WriteXml and ReadXml store the
 * fields as child elements in one fixed order that both methods must share.
 */
namespace Solvimex.Display.DataType
{

    using System;

    /// <summary>
    /// DisplayPathInfo Class
    /// DisplayPathのデータを格納する
    /// </summary>
    [Serializable]
    public class DisplayPathInfo : ICloneable, System.Xml.Serialization.IXmlSerializable
    {
        #region field

        /// <summary>
        /// Child element names for WriteXml and ReadXml; changing any of these strings stops
        /// previously saved XML from being read back into the matching field.
        /// </summary>
        private const string xmlTagSourceID = "SourceID";
        private const string xmlTagTargetID = "TargetID";
        private const string xmlTagIsTargetAvailable = "IsTargetAvailable";
        private const string xmlTagAdapterDevicePath = "AdapterDevicePath";
        private const string xmlTagOutputConnector = "OutputConnector";
        private const string xmlTagOutputConnectorAlias = "OutputConnectorAlias";
        private const string xmlTagIsUseOutputConnectorAlias = "IsUseOutputConnectorAlias";
        private const string xmlTagOutputConnectorDisplayName = "OutputConnectorDisplayName";
        private const string xmlTagRotation = "Rotation";
        private const string xmlTagScaling = "Scaling";
        private const string xmlTagScanLineOrdering = "ScanLineOrdering";
        private const string xmlTagRefreshRate = "RefreshRate";
        private const string xmlTagSourceMode = "SourceMode";
        private const string xmlTagTargetMode = "TargetMode";
        private const string xmlTagTargetDevice = "TargetDevice";

        /// <summary>
        /// Stays null until a non-null path is set, because the property setter ignores null; the
        /// getter then returns an empty string.
        /// </summary>
        private string adapterDevicePath;
        private OutputTechnology m_OutputConnector;
        private OutputTechnology m_OutputConnectorAlias;
        /// <summary>
        /// Chooses between m_OutputConnectorAlias and m_OutputConnector in GetOutputConnector and
        /// OutputConnectorName.
        /// </summary>
        private bool m_IsUseOutputConnectorAlias;
        /// <summary>
        /// Overrides the connector text in OutputConnectorName whenever it is non-empty.
        /// </summary>
        private string m_OutputConnectorDisplayName;
        private Rotation m_Rotation;
        private ScalingType m_Scaling;
        private ScanlineOrdering m_ScanLineOrdering;
        private Rational m_RefreshRate;
        /// <summary>
        /// DisplayItem.CalculateTopologyId compares this against zero to choose between Extend and
        /// Clone.
        /// </summary>
        private uint m_SourceID;
        private uint m_TargetID;
        /// <summary>
        /// Public fields rather than properties, so callers can replace them or set them to null
        /// directly; Clone, WriteXml and ReadXml use them as they stand.
        /// </summary>
        public SourceModeInfo SourceMode;
        public TargetModeInfo TargetMode;
        public TargetDeviceName TargetDevice;
        private bool m_IsTargetAvailable;

        /// <summary>
        /// 無効な SourceID
        /// </summary>
        public static uint InvalidSourceID = 0xFFFFFFFFu;

        #endregion


        #region ICloneable メンバ
        /// <summary>
        /// Returns the strongly typed Clone below, so both routes give the same copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion



        #region method

        /// <summary>
        /// 各配列及び、参照変数を再初期化します。
        /// </summary>
        public DisplayPathInfo Clone()
        {
            // MemberwiseClone copies every value field and every reference. The steps below
            // replace the mode and device references with clones when they are non-null, so a null
            // one stays null in the copy. RefreshRate and the enum fields stay as the memberwise
            // copy left them.
            DisplayPathInfo _local1 = (DisplayPathInfo)base.MemberwiseClone();
            SourceModeInfo _sourcemode_local = this.SourceMode;
            if (_sourcemode_local != null)
            {
                _local1.SourceMode = _sourcemode_local.Clone();
            }
            TargetModeInfo _targetmode_local = this.TargetMode;
            if (_targetmode_local != null)
            {
                _local1.TargetMode = _targetmode_local.Clone();
            }
            TargetDeviceName _targetdevice_local = this.TargetDevice;
            if (_targetdevice_local != null)
            {
                _local1.TargetDevice = _targetdevice_local.Clone();
            }
            // A null adapter path becomes an empty string in the copy, while a null display name
            // below stays null.
            string _arg_local1 = (this.adapterDevicePath != null) ? string.Copy(this.adapterDevicePath) : string.Empty;
            if (_arg_local1 != null)
            {
                _local1.adapterDevicePath = string.Empty;
                _local1.adapterDevicePath = string.Copy(_arg_local1);
            }
            if (this.m_OutputConnectorDisplayName != null)
            {
                String _arg_local2 = this.m_OutputConnectorDisplayName;
                _local1.m_OutputConnectorDisplayName = string.Copy(_arg_local2);
            }
            return _local1;
        }

        /// <summary>
        /// 各配列及び、参照変数の初期化処理。
        /// </summary>
        public void ClearReference()
        {
            // Resets both strings to empty rather than null, so OutputConnectorName falls back to
            // the connector text and AdapterDevicePath returns an empty string. The IDs, flags and
            // mode and device objects are kept.
            String _local1 = string.Empty;
            this.m_OutputConnectorDisplayName = _local1;
            this.adapterDevicePath = String.Empty;
        }


        #endregion



        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceId">sourceId</param>
        /// <param name="targetId">targetId</param>
        /// <param name="isTargetAvailable">isTargetAvailable</param>
        /// <param name="adapterdevicePath">adapterdevicePath</param>
        /// <param name="outputConnector">outputConnector</param>
        /// <param name="outputConnectorAlias">outputConnectorAlias</param>
        /// <param name="isUseOutputConnectorAlias">isUseOutputConnectorAlias</param>
        /// <param name="outputConnectorDisplayName">outputConnectorDisplayName</param>
        /// <param name="rotation">rotation</param>
        /// <param name="scaling">scaling</param>
        /// <param name="scanlineorder">scanlineorder</param>
        /// <param name="refreshRate">refreshRate</param>
        /// <param name="sourceMode">sourceMode</param>
        /// <param name="targetMode">targetMode</param>
        /// <param name="targetDevice">targetDevice</param>
        public DisplayPathInfo(
            uint sourceId,
            uint targetId,
            bool isTargetAvailable,
            string adapterdevicePath,
            OutputTechnology outputConnector,
            OutputTechnology outputConnectorAlias,
            bool isUseOutputConnectorAlias,
            string outputConnectorDisplayName,
            Rotation rotation,
            ScalingType scaling,
            ScanlineOrdering scanlineorder,
            Rational refreshRate,
            SourceModeInfo sourceMode,
            TargetModeInfo targetMode,
            TargetDeviceName targetDevice
            )
        {
            // Every field is set from its argument. sourceMode, targetMode and targetDevice must
            // be non-null because each is cloned, and passing null throws NullReferenceException.
            // adapterdevicePath goes through the property setter, so null leaves the path unset,
            // while outputConnectorDisplayName is stored as given, null included.
            this.m_SourceID = sourceId;
            this.m_TargetID = targetId;
            this.m_IsTargetAvailable = isTargetAvailable;
            this.AdapterDevicePath = adapterdevicePath;
            this.m_OutputConnector = outputConnector;
            this.m_OutputConnectorAlias = outputConnectorAlias;
            this.m_IsUseOutputConnectorAlias = isUseOutputConnectorAlias;
            this.m_OutputConnectorDisplayName = outputConnectorDisplayName;
            this.m_Rotation = rotation;
            this.m_Scaling = scaling;
            this.m_ScanLineOrdering = scanlineorder;
            Rational _local1 = refreshRate;
            this.m_RefreshRate = _local1;
            this.SourceMode = sourceMode.Clone();
            this.TargetMode = targetMode.Clone();
            this.TargetDevice = targetDevice.Clone();
        }

        /// <summary>
        /// Deserialization用のデフォルトコンストラクタ
        /// </summary>
        /// <remarks>
        /// 参照型は初期化しておく
        /// </remarks>
        public DisplayPathInfo()
        {
            // Creates empty mode and device objects, so Clone, WriteXml and callers that read them
            // on a new instance find objects rather than null. The strings stay null, and every
            // number, flag and enum keeps its default value.
            this.SourceMode = new SourceModeInfo();
            this.TargetMode = new TargetModeInfo();
            this.TargetDevice = new TargetDeviceName();
        }

        #endregion


        #region Property OutputConnector

        /// <summary>
        /// OutputConnector
        /// </summary>
        public OutputTechnology OutputConnector
        {
            get
            {
                // The raw connector. GetOutputConnector and OutputConnectorName use the alias
                // instead when IsUseOutputConnectorAlias is true, while
                // DisplayItem.CalculateTopologyId and ToString always read this raw value.
                return this.m_OutputConnector;
            }
            set
            {
                this.m_OutputConnector = value;
            }
        }

        #endregion


        #region Property OutputConnectorAlias

        /// <summary>
        /// OutputConnectorAlias
        /// </summary>
        /// <remarks>
        /// OutputConnector 値を変換したいとき用
        /// たとえば、OutputConnector が DVI であった場合、HDMI 表記に
        /// 変換したい、とか
        /// </remarks>
        public OutputTechnology OutputConnectorAlias
        {
            get
            {
                return this.m_OutputConnectorAlias;
            }
            set
            {
                this.m_OutputConnectorAlias = value;
            }
        }

        #endregion


        #region Property IsUseOutputConnectorAlias


        /// <summary>
        /// IsUseOutputConnectorAlias
        /// </summary>
        /// <remarks>
        /// このプロパティが真値を返した場合 OutputConnectorAlias が有効であることを示す。
        /// 偽値を返した場合は OutputConnector が有効である。
        ///
        /// 注意
        ///
        /// get アクセサは、偽値を返すこともあります。
        ///
        /// 偽値を返す理由
        /// 単純に OutputConnector と OutputConnectorAlias が同じ場合は
        /// 偽値となる。
        /// </remarks>
        public bool IsUseOutputConnectorAlias
        {
            get
            {
                return this.m_IsUseOutputConnectorAlias;
            }
            set
            {
                this.m_IsUseOutputConnectorAlias = value;
            }
        }

        #endregion


        #region Property OutputConnectorDisplayName

        /// <summary>
        /// OutputConnectorDisplayName
        /// </summary>
        /// <remarks>
        /// 出力種別を表示しない機種の場合は "モニター" というような
        /// 代替名称を入れます。
        /// </remarks>
        public string OutputConnectorDisplayName
        {
            get
            {
                // May be null; OutputConnectorName treats null and empty alike and falls back to
                // the connector text.
                return this.m_OutputConnectorDisplayName;
            }
            set
            {
                this.m_OutputConnectorDisplayName = value;
            }
        }

        #endregion


        #region Property Rotation

        /// <summary>
        /// Rotation
        /// </summary>
        public Rotation Rotation
        {
            get
            {
                return this.m_Rotation;
            }
            set
            {
                this.m_Rotation = value;
            }
        }

        #endregion


        #region Property Scaling

        /// <summary>
        /// Scaling
        /// </summary>
        public ScalingType Scaling
        {
            get
            {
                return this.m_Scaling;
            }
            set
            {
                this.m_Scaling = value;
            }
        }

        #endregion


        #region Property ScanLineOrdering

        /// <summary>
        /// ScanLineOrdering
        /// </summary>
        public ScanlineOrdering ScanLineOrdering
        {
            get
            {
                return this.m_ScanLineOrdering;
            }
            set
            {
                this.m_ScanLineOrdering = value;
            }
        }

        #endregion


        #region Property RefreshRate

        /// <summary>
        /// RefreshRate
        /// </summary>
        public Rational RefreshRate
        {
            get
            {
                return this.m_RefreshRate;
            }
            set
            {
                this.m_RefreshRate = value;
            }
        }

        #endregion


        #region Property SourceID

        /// <summary>
        /// SourceID
        /// </summary>
        public uint SourceID
        {
            get
            {
                return this.m_SourceID;
            }
            set
            {
                this.m_SourceID = value;
            }
        }

        #endregion


        #region Property TargetID

        /// <summary>
        /// TargetID
        /// </summary>
        public uint TargetID
        {
            get
            {
                // ToString prints this value in hexadecimal.
                return this.m_TargetID;
            }
            set
            {
                this.m_TargetID = value;
            }
        }

        #endregion


        #region Property IsTargetAvailable

        /// <summary>
        /// IsTargetAvailable
        /// </summary>
        public bool IsTargetAvailable
        {
            get
            {
                return this.m_IsTargetAvailable;
            }
            set
            {
                this.m_IsTargetAvailable = value;
            }
        }

        #endregion


        #region Property AdapterDevicePath

        /// <summary>
        /// AdapterDevicePath
        /// </summary>
        public string AdapterDevicePath
        {
            get
            {
                // Returns a copy, or an empty string when no path has been stored.
                return (this.adapterDevicePath != null) ? string.Copy(this.adapterDevicePath) : string.Empty;
            }
            set
            {
                // A null value is ignored and the previous path is kept.
                if (value != null)
                {
                    this.adapterDevicePath = string.Empty;
                    this.adapterDevicePath = string.Copy(value);
                }
            }
        }

        #endregion


        #region Property OutputConnectorName

        /// <summary>
        /// OutputConnectorName
        /// </summary>
        public string OutputConnectorName
        {
            get
            {
                // Precedence: a non-empty display name first, then the alias when
                // IsUseOutputConnectorAlias is true, then the raw connector. In both connector
                // cases OutputType.GetOutputTypeString turns the value into text. For example, an
                // empty display name with the flag true returns the alias text even when the raw
                // connector differs.
                if ((this.m_OutputConnectorDisplayName != null) && (this.m_OutputConnectorDisplayName.Length > 0))
                {
                    return this.m_OutputConnectorDisplayName;
                }
                else
                {
                    OutputTechnology outclt1 = (this.m_IsUseOutputConnectorAlias) ? this.m_OutputConnectorAlias : this.m_OutputConnector;
                    return OutputType.GetOutputTypeString(outclt1);
                }
            }
        }

        /// <summary>
        /// 有効な出力端子種別を返却します。
        /// </summary>
        public OutputTechnology GetOutputConnector()
        {
            // Makes the same alias-or-raw choice as OutputConnectorName, but returns the enum
            // value and ignores the display name.
            OutputTechnology _local1 = (this.m_IsUseOutputConnectorAlias) ? this.m_OutputConnectorAlias : this.m_OutputConnector;
            return _local1;
        }

        #endregion


        #region Method ToString

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>
        /// 当インスタンスの文字列表現
        /// </returns>
        public override string ToString()
        {
            // SourceID is turned into a string before formatting, so {0} prints it in decimal,
            // while TargetID stays a uint, so {1:X} prints it in hexadecimal. For example,
            // SourceID 1 and TargetID 4352 give " s=1 t=1100 / " followed by the connector and
            // rotation text. The raw connector is used rather than the alias, and the result
            // starts with a space.
            object[] _local2 = new object[] { this.m_SourceID.ToString(), this.m_TargetID, OutputType.GetOutputTypeString(this.m_OutputConnector), OutputType.GetRotationString(this.m_Rotation) };

            String _local1 = String.Format(" s={0} t={1:X} / {2} {3}", _local2);
            return _local1;
        }

        #endregion



        #region IXMLSerializable メンバ
        /// <summary>
        /// XMLデータに変換する（シリアライズ）
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes only the child elements; the element around them comes from the caller. One
            // serializer for each field type is built on each call and shared by fields of that
            // type, such as the two uint IDs. The order here must match ReadXml exactly.
            System.Xml.Serialization.XmlSerializer tmp1_serializer_local_uint = new System.Xml.Serialization.XmlSerializer(typeof(System.UInt32));
            System.Xml.Serialization.XmlSerializer tmp2_serializer_local_bool = new System.Xml.Serialization.XmlSerializer(typeof(System.Boolean));
            System.Xml.Serialization.XmlSerializer tmp3_serializer_local_string = new System.Xml.Serialization.XmlSerializer(typeof(System.String));
            System.Xml.Serialization.XmlSerializer tmp4_serializer_local_enclt = new System.Xml.Serialization.XmlSerializer(typeof(OutputTechnology));
            System.Xml.Serialization.XmlSerializer tmp5_serializer_local_enrotn = new System.Xml.Serialization.XmlSerializer(typeof(Rotation));
            System.Xml.Serialization.XmlSerializer tmp6_serializer_local_enscale = new System.Xml.Serialization.XmlSerializer(typeof(ScalingType));
            System.Xml.Serialization.XmlSerializer tmp7_serializer_local_ensline = new System.Xml.Serialization.XmlSerializer(typeof(ScanlineOrdering));
            System.Xml.Serialization.XmlSerializer tmp8_serializer_local_ratnrefr = new System.Xml.Serialization.XmlSerializer(typeof(Rational));
            System.Xml.Serialization.XmlSerializer tmp9_serializer_local_srcmode = new System.Xml.Serialization.XmlSerializer(typeof(SourceModeInfo));
            System.Xml.Serialization.XmlSerializer tmp10_serializer_local_trgmode = new System.Xml.Serialization.XmlSerializer(typeof(TargetModeInfo));
            System.Xml.Serialization.XmlSerializer tmp11_serializer_local_trgdev = new System.Xml.Serialization.XmlSerializer(typeof(TargetDeviceName));
            
            ValueSerializeTool<UInt32>.Serialize(writer, xmlTagSourceID, this.m_SourceID, tmp1_serializer_local_uint);
            ValueSerializeTool<UInt32>.Serialize(writer, xmlTagTargetID, this.m_TargetID, tmp1_serializer_local_uint);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsTargetAvailable, this.m_IsTargetAvailable, tmp2_serializer_local_bool);
            // AdapterDevicePath is written through the getter, so an unset path is written as an
            // empty string, while the display name below is written from the raw field and may be
            // null.
            ValueSerializeTool<String>.Serialize(writer, xmlTagAdapterDevicePath, this.AdapterDevicePath, tmp3_serializer_local_string);
            ValueSerializeTool<OutputTechnology>.Serialize(writer, xmlTagOutputConnector, this.m_OutputConnector, tmp4_serializer_local_enclt);
            ValueSerializeTool<OutputTechnology>.Serialize(writer, xmlTagOutputConnectorAlias, this.m_OutputConnectorAlias, tmp4_serializer_local_enclt);
            ValueSerializeTool<Boolean>.Serialize(writer, xmlTagIsUseOutputConnectorAlias, this.m_IsUseOutputConnectorAlias, tmp2_serializer_local_bool);
            ValueSerializeTool<String>.Serialize(writer, xmlTagOutputConnectorDisplayName, this.m_OutputConnectorDisplayName, tmp3_serializer_local_string);
            ValueSerializeTool<Rotation>.Serialize(writer, xmlTagRotation, this.m_Rotation, tmp5_serializer_local_enrotn);
            ValueSerializeTool<ScalingType>.Serialize(writer, xmlTagScaling, this.m_Scaling, tmp6_serializer_local_enscale);
            ValueSerializeTool<ScanlineOrdering>.Serialize(writer, xmlTagScanLineOrdering, this.m_ScanLineOrdering, tmp7_serializer_local_ensline);
            //  xml 要素名 = プロパティ名 なので
            //  プロパティ名を列挙しているこの処理は xml タグを直接指定しています！
            //  プロパティ名を書き換えた場合、互換性がなくなるので注意すること！
            Rational _local1 = this.m_RefreshRate;
            ValueSerializeTool<Rational>.Serialize(writer, xmlTagRefreshRate, _local1, tmp8_serializer_local_ratnrefr);
            // The mode and device objects are written as they stand, each through its own type's
            // serializer.
            ValueSerializeTool<SourceModeInfo>.Serialize(writer, xmlTagSourceMode, this.SourceMode, tmp9_serializer_local_srcmode);
            ValueSerializeTool<TargetModeInfo>.Serialize(writer, xmlTagTargetMode, this.TargetMode, tmp10_serializer_local_trgmode);
            ValueSerializeTool<TargetDeviceName>.Serialize(writer, xmlTagTargetDevice, this.TargetDevice, tmp11_serializer_local_trgdev);
        }

        /// <summary>
        /// XMLデータから復元する（デシリアライズ）
        /// </summary>
        /// <param name="reader">XmlReader</param>
        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            // A self-closing element carries no children, so nothing is read and all fields keep
            // their current values. Otherwise Read steps onto the first child, and reaching the
            // end of input there raises XmlException.
            if (reader.IsEmptyElement == false)
            {
                if (reader.Read() == false)
                {
                    throw new System.Xml.XmlException("Error in Deserialization");
                }
                System.Xml.Serialization.XmlSerializer tmp1_serializer_local_uint = new System.Xml.Serialization.XmlSerializer(typeof(System.UInt32));
                System.Xml.Serialization.XmlSerializer tmp2_serializer_local_bool = new System.Xml.Serialization.XmlSerializer(typeof(System.Boolean));
                System.Xml.Serialization.XmlSerializer tmp3_serializer_local_string = new System.Xml.Serialization.XmlSerializer(typeof(System.String));
                System.Xml.Serialization.XmlSerializer tmp4_serializer_local_enclt = new System.Xml.Serialization.XmlSerializer(typeof(OutputTechnology));
                System.Xml.Serialization.XmlSerializer tmp5_serializer_local_enrotn = new System.Xml.Serialization.XmlSerializer(typeof(Rotation));
                System.Xml.Serialization.XmlSerializer tmp6_serializer_local_enscale = new System.Xml.Serialization.XmlSerializer(typeof(ScalingType));
                System.Xml.Serialization.XmlSerializer tmp7_serializer_local_ensline = new System.Xml.Serialization.XmlSerializer(typeof(ScanlineOrdering));
                System.Xml.Serialization.XmlSerializer tmp8_serializer_local_ratnrefr = new System.Xml.Serialization.XmlSerializer(typeof(Rational));
                System.Xml.Serialization.XmlSerializer tmp9_serializer_local_srcmode = new System.Xml.Serialization.XmlSerializer(typeof(SourceModeInfo));
                System.Xml.Serialization.XmlSerializer tmp10_serializer_local_trgmode = new System.Xml.Serialization.XmlSerializer(typeof(TargetModeInfo));
                System.Xml.Serialization.XmlSerializer tmp11_serializer_local_trgdev = new System.Xml.Serialization.XmlSerializer(typeof(TargetDeviceName));

                this.m_SourceID = ValueSerializeTool<UInt32>.Deserialize(reader, xmlTagSourceID, tmp1_serializer_local_uint);
                this.m_TargetID = ValueSerializeTool<UInt32>.Deserialize(reader, xmlTagTargetID, tmp1_serializer_local_uint);
                this.m_IsTargetAvailable = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsTargetAvailable, tmp2_serializer_local_bool);
                // Read through the property setter, so a null result keeps the current adapter
                // path.
                this.AdapterDevicePath = ValueSerializeTool<String>.Deserialize(reader, xmlTagAdapterDevicePath, tmp3_serializer_local_string);
                this.m_OutputConnector = ValueSerializeTool<OutputTechnology>.Deserialize(reader, xmlTagOutputConnector, tmp4_serializer_local_enclt);
                this.m_OutputConnectorAlias = ValueSerializeTool<OutputTechnology>.Deserialize(reader, xmlTagOutputConnectorAlias, tmp4_serializer_local_enclt);
                this.m_IsUseOutputConnectorAlias = ValueSerializeTool<Boolean>.Deserialize(reader, xmlTagIsUseOutputConnectorAlias, tmp2_serializer_local_bool);
                // Assigned directly, so a null result replaces the current display name.
                this.m_OutputConnectorDisplayName = ValueSerializeTool<String>.Deserialize(reader, xmlTagOutputConnectorDisplayName, tmp3_serializer_local_string);
                this.m_Rotation = ValueSerializeTool<Rotation>.Deserialize(reader, xmlTagRotation, tmp5_serializer_local_enrotn);
                this.m_Scaling = ValueSerializeTool<ScalingType>.Deserialize(reader, xmlTagScaling, tmp6_serializer_local_enscale);
                this.m_ScanLineOrdering = ValueSerializeTool<ScanlineOrdering>.Deserialize(reader, xmlTagScanLineOrdering, tmp7_serializer_local_ensline);
                //  xml 要素名 = プロパティ名 なので
                //  プロパティ名を列挙しているこの処理は xml タグを直接指定しています！
                //  プロパティ名を書き換えた場合、互換性がなくなるので注意すること！
                Rational _local1 = ValueSerializeTool<Rational>.Deserialize(reader, xmlTagRefreshRate, tmp8_serializer_local_ratnrefr);
                this.m_RefreshRate = _local1;
                // The mode and device objects built by the constructor are replaced by the
                // deserialized ones rather than filled in.
                this.SourceMode = ValueSerializeTool<SourceModeInfo>.Deserialize(reader, xmlTagSourceMode, tmp9_serializer_local_srcmode);
                this.TargetMode = ValueSerializeTool<TargetModeInfo>.Deserialize(reader, xmlTagTargetMode, tmp10_serializer_local_trgmode);
                this.TargetDevice = ValueSerializeTool<TargetDeviceName>.Deserialize(reader, xmlTagTargetDevice, tmp11_serializer_local_trgdev);
                // Consumes the closing tag so that the caller's reader is positioned after this
                // path's element.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// スキーマを得ます
        /// </summary>
        /// <returns></returns>
        public virtual System.Xml.Schema.XmlSchema GetSchema()
        {
            // No schema is offered for this type.
            return null;
        }

        #endregion
    }
}
