/*
 * Holds one display's colour calibration setup and carries it between XML and device lookup-table
 * structures. ColorConfigTargetInfo names the panel and machine a configuration is for.
 * ColorConfig holds the per-channel gamma ramp, the colour data and up to two CIExyY collections.
 * The FromStructure methods build a configuration from a table that has been checked, and the
 * Get...Structure methods pack one back into a table. UpdateFlashColorDataByInternalData walks a
 * fixed order of fallbacks to pick which of these data sets FlashColorDataType points at. Both
 * classes use value equality with a constant hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.Color.DataType
{
    /// <summary>
    /// Identifies the panel and machine a configuration targets and names the files it goes with;
    /// the two IDs reach XML only through their hex string forms.
    /// </summary>
    [XmlRoot("Solvimex.Display.Color.ColorConfigTarget")]
    public class ColorConfigTargetInfo : XMLSerializable<ColorConfigTargetInfo>, IEquatable<ColorConfigTargetInfo>
    {
        #region Property

        public string Key { get; set; }
        public string ContainerFileName { get; set; }
        public string CIExyYFileName { get; set; }
        public string CIExyYFileName2 { get; set; }
        public bool IsDigitizer { get; set; }
        public bool IsTouchPanel { get; set; }

        /// <summary>
        /// Ignored by the serializer because HexPanelID writes the same value as text; the same
        /// holds for MachineID and HexMachineID.
        /// </summary>
        [XmlIgnore]
        public UInt32 PanelID { get; set; }
        [XmlIgnore]
        public UInt32 MachineID { get; set; }


        #endregion

        #region Public Props

        /// <summary>
        /// Writes exactly eight uppercase hex digits with no prefix. For example, PanelID 0x1A2B is
        /// written as "00001A2B".
        /// </summary>
        [XmlElement(ElementName = "PanelID")]
        public String HexPanelID
        {
            get { return PanelID.ToString("X8"); }
            // Reading fails with an exception on text that is not hex, on a "0x" prefix, or on a
            // value larger than eight hex digits, so a malformed XML element stops
            // deserialization.
            set { PanelID = UInt32.Parse(value, System.Globalization.NumberStyles.HexNumber); }
        }

        [XmlElement(ElementName = "MachineID")]
        public String HexMachineID
        {
            get { return MachineID.ToString("X8"); }
            set { MachineID = UInt32.Parse(value, System.Globalization.NumberStyles.HexNumber); }
        }

        #endregion

        /// <summary>
        /// IsTouchPanel is not assigned here and so starts false, the same as IsDigitizer.
        /// </summary>
        public ColorConfigTargetInfo()
        {
            Key = string.Empty;
            IsDigitizer = false;
            MachineID = 0;
            PanelID = 0;
            ContainerFileName = string.Empty;
            CIExyYFileName = string.Empty;
            CIExyYFileName2 = string.Empty;
        }

        public ColorConfigTargetInfo(string key)
        {
            Key = key;
            IsDigitizer = false;
            MachineID = 0;
            PanelID = 0;
            ContainerFileName = string.Empty;
            CIExyYFileName = string.Empty;
            CIExyYFileName2 = string.Empty;
        }

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as ColorConfigTargetInfo);
        }

        /// <summary>
        /// Every instance returns the same value, which keeps the hash consistent with Equals
        /// whatever fields differ; in hash-based collections all instances share one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Two targets are equal only when the key, both flags, both IDs and all three file names
        /// match; comparison stops at the first difference.
        /// </summary>
        public bool Equals(ColorConfigTargetInfo other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            // Any exception raised while comparing is turned into "not equal" instead of being
            // passed to the caller.
            try
            {
                if (this.Key != other.Key)
                {
                    return false;
                }

                if (this.IsDigitizer != other.IsDigitizer)
                {
                    return false;
                }

                if (this.IsTouchPanel != other.IsTouchPanel)
                {
                    return false;
                }

                if (this.PanelID != other.PanelID)
                {
                    return false;
                }

                if (this.MachineID != other.MachineID)
                {
                    return false;
                }

                if (this.ContainerFileName != other.ContainerFileName)
                {
                    return false;
                }

                if (this.CIExyYFileName != other.CIExyYFileName)
                {
                    return false;
                }

                if (this.CIExyYFileName2 != other.CIExyYFileName2)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Two nulls count as equal and a null left side never equals an object; otherwise the
        /// check falls to Equals, which rejects a null right side.
        /// </summary>
        public static bool operator ==(ColorConfigTargetInfo lhs, ColorConfigTargetInfo rhs)
        {
            if (System.Object.ReferenceEquals(lhs, null))
            {
                if (System.Object.ReferenceEquals(rhs, null))
                {
                    return true;
                }

                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(ColorConfigTargetInfo lhs, ColorConfigTargetInfo rhs)
        {
            return !(lhs == rhs);
        }
    }

    /// <summary>
    /// A full calibration configuration, saved as XML and comparable by value.
    /// </summary>
    [XmlRoot("Solvimex.Display.Color.ColorConfig")]
    public class ColorConfig : XMLSerializable<ColorConfig>, IEquatable<ColorConfig>
    {
        #region Property

        public DateTime CreatedTime { get; set; }
        public DateTime ModifiedTime { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Keyed by channel; a channel's list is one ramp, and the key may be missing until
        /// InitGammaRamp or the GammaArray setter fills it.
        /// </summary>
        public SerializableDictionary<ColorChannel, List<UInt16>> GammaRamp { get; set; }
        public bool IsUseGammaRamp { get; set; }
        public ColorsData Colors { get; set; }
        public string ColorsBinFile { get; set; }
        /// <summary>
        /// Selects which data set goes to the device; UpdateFlashColorDataByInternalData moves it
        /// to the first set that can actually be used.
        /// </summary>
        public ColorDataPriority FlashColorDataType { get; set; }
        public bool IsUseCIExyYCollection { get; set; }
        public CIExyYCollection Collection { get; set; }
        public bool IsUseCIExyYCollection2 { get; set; }
        public CIExyYCollection Collection2 { get; set; }

        #endregion

        #region Public Props

        /// <summary>
        /// Left out of XML because it is a view over GammaRamp; the getter copies each present
        /// channel into a new array and leaves missing channels at GammaArray's own defaults.
        /// </summary>
        [XmlIgnore]
        public GammaArray GammaArray
        {
            get
            {
                var result = new GammaArray();
                if (GammaRamp.ContainsKey(ColorChannel.Red))
                {
                    result.Red = GammaRamp[ColorChannel.Red].ToArray();
                }

                if (GammaRamp.ContainsKey(ColorChannel.Green))
                {
                    result.Green = GammaRamp[ColorChannel.Green].ToArray();
                }

                if (GammaRamp.ContainsKey(ColorChannel.Blue))
                {
                    result.Blue = GammaRamp[ColorChannel.Blue].ToArray();
                }

                return result;
            }
            set
            {
                // The old ramp is cleared before the new lists are added, so a null channel array
                // in value throws after the clear and leaves the ramp partly filled.
                GammaRamp.Clear();
                GammaRamp.Add(ColorChannel.Red, new List<UInt16>(value.Red));
                GammaRamp.Add(ColorChannel.Green, new List<UInt16>(value.Green));
                GammaRamp.Add(ColorChannel.Blue, new List<UInt16>(value.Blue));
            }
        }
        #endregion

        public ColorConfig()
        {
            // Both timestamps start at construction time; only UpdateModfiedTime moves
            // ModifiedTime forward afterwards.
            this.CreatedTime = DateTime.Now;
            this.ModifiedTime = DateTime.Now;
            this.GammaRamp = new SerializableDictionary<ColorChannel, List<UInt16>>();
            this.IsEnabled = false;
            this.IsUseGammaRamp = false;
            this.Colors = new ColorsData();
            this.ColorsBinFile = string.Empty;
            this.IsUseCIExyYCollection = false;
            this.Collection = new CIExyYCollection();
            this.IsUseCIExyYCollection2 = false;
            this.Collection2 = new CIExyYCollection();
            this.FlashColorDataType = ColorDataPriority.None;
        }

        public void UpdateModfiedTime()
        {
            this.ModifiedTime = DateTime.Now;
        }

        /// <summary>
        /// Replaces any existing list for each channel with an empty one, so old values are
        /// dropped; FromStructure needs this because the constructor leaves the dictionary empty.
        /// </summary>
        public void InitGammaRamp()
        {
            GammaRamp[ColorChannel.Red] = new List<ushort>();
            GammaRamp[ColorChannel.Green] = new List<ushort>();
            GammaRamp[ColorChannel.Blue] = new List<ushort>();
        }

        /// <summary>
        /// Packs the enabled collections in fixed order, Collection first and then Collection2. If
        /// only Collection2 is enabled, it is packed at position 0, so the float FromStructure
        /// reads it back into Collection.
        /// </summary>
        public LUTSTRUCT<float> GetCollectionStructure()
        {
            List<CIExyYCollection> list = new List<CIExyYCollection>();
            if (IsUseCIExyYCollection && Collection != null)
            {
                list.Add(Collection);
            }

            if (IsUseCIExyYCollection2 && Collection2 != null)
            {
                list.Add(Collection2);
            }

            if (0 < list.Count)
            {
                return CIExyYCollection.GetLutStructure(list.ToArray());
            }

            // With neither collection enabled there is nothing to pack, and the type's default
            // value is returned instead.
            return default(LUTSTRUCT<float>);
        }

        public LUTSTRUCT<UInt16> GetGammaLutStructure()
        {
            var result = new LUTSTRUCT<UInt16>();
            // Init runs first so that any channel missing from GammaRamp keeps whatever Init set
            // up.
            result.Init();
            if (GammaRamp.ContainsKey(ColorChannel.Red))
            {
                result.Red = GammaRamp[ColorChannel.Red].ToArray();
            }

            if (GammaRamp.ContainsKey(ColorChannel.Green))
            {
                result.Green = GammaRamp[ColorChannel.Green].ToArray();
            }

            if (GammaRamp.ContainsKey(ColorChannel.Blue))
            {
                result.Blue = GammaRamp[ColorChannel.Blue].ToArray();
            }

            // The entry count is taken from the red channel alone; for example, three 256-value
            // ramps give Count 256.
            result.Count = (UInt32)result.Red.Length;
            // The checksum must be computed last, after every channel and Count is set, or it
            // would not cover the final contents.
            result.Checksum = result.CalculateChecksum();
            return result;
        }

        #region Static Method

        /// <summary>
        /// Builds a configuration whose gamma ramp is copied from the table and marked as in use;
        /// it returns null when the table's signature or checksum fails.
        /// </summary>
        public static ColorConfig FromStructure(LUTSTRUCT<UInt16> data)
        {
            if ((data.IsOKSignature() && data.IsOKChecksum()) == false)
            {
                return null;
            }

            var result = new ColorConfig();
            result.InitGammaRamp();
            result.GammaRamp[ColorChannel.Red].AddRange(data.Red);
            result.GammaRamp[ColorChannel.Green].AddRange(data.Green);
            result.GammaRamp[ColorChannel.Blue].AddRange(data.Blue);
            result.IsUseGammaRamp = true;
            return result;
        }

        /// <summary>
        /// The first unpacked collection goes into Collection and the second into Collection2; any
        /// more are ignored and a missing one stays disabled.
        /// </summary>
        public static ColorConfig FromStructure(LUTSTRUCT<float> data)
        {
            if ((data.IsOKSignature() && data.IsOKChecksum()) == false)
            {
                return null;
            }

            var result = new ColorConfig();
            var list = CIExyYCollection.FromStructure(data);
            if (0 < list.Length)
            {
                result.Collection = list[0];
                result.IsUseCIExyYCollection = true;
            }

            if (1 < list.Length)
            {
                result.Collection2 = list[1];
                result.IsUseCIExyYCollection2 = true;
            }

            return result;
        }

        /// <summary>
        /// A single CIExyY table fills only the first collection; Collection2 keeps its empty
        /// default and stays disabled.
        /// </summary>
        public static ColorConfig FromStructure(CIExyYSTRUCT data)
        {
            if ((data.IsOKSignature() && data.IsOKChecksum()) == false)
            {
                return null;
            }

            var result = new ColorConfig();
            result.Collection = CIExyYCollection.FromStructure(data);
            result.IsUseCIExyYCollection = true;
            return result;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Performs one step of the fallback chain. It returns true with the current choice left as
        /// it is when that choice is usable, and false with the next candidate when it is not. The
        /// order is GammaRamp, then CIExyY, then Colors, then Undefine.
        /// </summary>
        private Tuple<bool, ColorDataPriority> getColorDataPriorityByStep(ColorConfig val)
        {
            bool flag = true;
            ColorDataPriority data = ColorDataPriority.None;
            switch (val.FlashColorDataType)
            {
                // None is never a final choice; it always moves on to try GammaRamp.
                case ColorDataPriority.None:
                    {
                        flag = false;
                        data = ColorDataPriority.GammaRamp;
                        break;
                    }

                case ColorDataPriority.GammaRamp:
                    {
                        if ((val.IsUseGammaRamp == false) || (val.GammaRamp == null))
                        {
                            flag = false;
                            data = ColorDataPriority.CIExyY;
                        }
                        break;
                    }

                case ColorDataPriority.CIExyY:
                    {
                        if ((val.IsUseCIExyYCollection == false) || (val.Collection == null))
                        {
                            flag = false;
                            data = ColorDataPriority.Colors;
                        }
                        break;
                    }

                // Colors is the last real option, and only a null Colors moves the choice on to
                // Undefine.
                case ColorDataPriority.Colors:
                    {
                        if (val.Colors == null)
                        {
                            flag = false;
                            data = ColorDataPriority.Undefine;
                        }
                        break;
                    }
            }

            return new Tuple<bool, ColorDataPriority>(flag, data);

        }

        #endregion

        /// <summary>
        /// Repeats single steps until the current choice is accepted. Each rejection writes the
        /// next candidate into FlashColorDataType, so the loop always ends. Undefine matches no
        /// case, so it is accepted unchanged. For example, a new configuration with no ramp and no
        /// collection in use goes None, GammaRamp, CIExyY, then stops at Colors. Collection2 plays
        /// no part in the choice.
        /// </summary>
        public void UpdateFlashColorDataByInternalData()
        {
            while (true)
            {
                var job = this.getColorDataPriorityByStep(this);
                if (job.Item1)
                {
                    break;
                }
                this.FlashColorDataType = job.Item2;
            }
        }

        #region IEquatable<ColorConfig>

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as ColorConfig);
        }

        /// <summary>
        /// Every instance returns the same value, so this hash stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        /// <summary>
        /// Compares only the gamma ramp, the colour data and both collections. Timestamps,
        /// IsEnabled, ColorsBinFile and FlashColorDataType never affect the result, and collections
        /// that are switched off are not compared.
        /// </summary>
        public bool Equals(ColorConfig other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.GetType() != other.GetType())
            {
                return false;
            }

            try
            {
                if (this.IsUseGammaRamp != other.IsUseGammaRamp)
                {
                    return false;
                }

                if (this.IsUseGammaRamp)
                {
                    // Each value in this ramp must exist at the same index in the other ramp and
                    // match it. A channel key missing from either side throws inside the try, and
                    // the result is false.
                    foreach (var key in new[] { ColorChannel.Red, ColorChannel.Blue, ColorChannel.Green })
                    {
                        for (int i = 0; i < this.GammaRamp[key].Count; ++i)
                        {
                            if (other.GammaRamp[key].Count <= i)
                            {
                                return false;
                            }

                            if (this.GammaRamp[key][i] != other.GammaRamp[key][i])
                            {
                                return false;
                            }
                        }
                    }
                }

                // Colors is compared even when it is not selected for the device; a null Colors
                // here throws and counts as not equal.
                if (this.Colors.Equals(other.Colors) == false)
                {
                    return false;
                }

                if (this.IsUseCIExyYCollection != other.IsUseCIExyYCollection)
                {
                    LogHelper.Write("Not equal at IsUseCIExyYCollection");
                    return false;
                }

                // Each mismatch in a collection is logged before returning false, so a failed
                // comparison can be traced to its field.
                if (this.IsUseCIExyYCollection)
                {
                    if (this.Collection.Equals(other.Collection) == false)
                    {
                        LogHelper.Write("Not equal at Collection");
                        return false;
                    }
                }

                if (this.IsUseCIExyYCollection2 != other.IsUseCIExyYCollection2)
                {
                    LogHelper.Write("Not equal at IsUseCIExyYCollection2");
                    return false;
                }

                if (this.IsUseCIExyYCollection2)
                {
                    if (this.Collection2.Equals(other.Collection2) == false)
                    {
                        LogHelper.Write("Not equal at Collection2");
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                return false;
            }


            return true;
        }

        /// <summary>
        /// Handles nulls the same way as the operator on ColorConfigTargetInfo: two nulls are
        /// equal, and any other case goes to Equals.
        /// </summary>
        public static bool operator ==(ColorConfig lhs, ColorConfig rhs)
        {
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    return true;
                }

                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(ColorConfig lhs, ColorConfig rhs)
        {
            return !(lhs == rhs);
        }

        #endregion
    }
}
