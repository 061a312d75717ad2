/*
 * Holds one calibration set: equal-length xyY ramps for red, green, blue and white, one black
 * point, and a block of correction tables that matters only when
 * IsUseColorTemperatureCollectionArray is set. A set packs into two fixed forms and unpacks from
 * them. CIExyYSTRUCT carries one set as per-channel x,y,Y triples. LUTSTRUCT<float> carries one or
 * many sets as rows across three parallel channel arrays, with the correction shorts stored as
 * float bit patterns. Packers refuse sets that fail IsReadyData and take the checksum only after
 * every array is filled. Unpackers check signature and checksum before reading and return null
 * when either fails.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.DataType
{
    [XmlRoot("Solvimex.Display.Color.DataType.CIExyYCollection")]
    public class CIExyYCollection : XMLSerializable<CIExyYCollection>, IEquatable<CIExyYCollection>, ICloneable
    {
        /// <summary>
        /// Ramp length set by the constructors. GetCIExyYStructure and the instance GetLutStructure
        /// take their loop counts from this field, while IsReadyData and the static GetLutStructure
        /// use the arrays' own lengths.
        /// </summary>
        public int Measurements = 15;
        public CIExyY[] Red;
        public CIExyY[] Green;
        public CIExyY[] Blue;
        public CIExyY[] White;
        public CIExyY Black;
        /// <summary>
        /// Always created by the constructors. IsReadyData, Equals and the LUT packers consult it
        /// only when IsUseColorTemperatureCollectionArray is true.
        /// </summary>
        public ColorTemperatureCollectionArrayCorrection ColorTemperatureCollectionArray;
        public bool IsUseColorTemperatureCollectionArray { get; set; }

        /// <summary>
        /// The ramp arrays start with null elements, and the packers dereference every slot, so
        /// callers must fill each one before packing.
        /// </summary>
        public CIExyYCollection()
        {
            Red = new CIExyY[Measurements];
            Green = new CIExyY[Measurements];
            Blue = new CIExyY[Measurements];
            White = new CIExyY[Measurements];
            Black = new CIExyY();
            this.ColorTemperatureCollectionArray = new ColorTemperatureCollectionArrayCorrection();
            this.IsUseColorTemperatureCollectionArray = false;
        }

        /// <summary>
        /// The same size also goes to every correction table, giving each table one entry per ramp
        /// step.
        /// </summary>
        public CIExyYCollection(int arraysize)
        {
            Measurements = arraysize;
            Red = new CIExyY[Measurements];
            Green = new CIExyY[Measurements];
            Blue = new CIExyY[Measurements];
            White = new CIExyY[Measurements];
            Black = new CIExyY();
            this.ColorTemperatureCollectionArray = new ColorTemperatureCollectionArrayCorrection(arraysize);
            this.IsUseColorTemperatureCollectionArray = false;
        }

        /// <summary>
        /// Derived from the arrays, so it is left out of the XML.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                // Counts floats at three per xyY point. With 15 measurements that is 4 × 45 + 3 =
                // 183. Null arrays add nothing, and the correction tables are never counted.
                int num = 0;

                if (Red != null)
                {
                    num += Red.Length * 3;
                }

                if (Green != null)
                {
                    num += Green.Length * 3;
                }

                if (Blue != null)
                {
                    num += Blue.Length * 3;
                }

                if (White != null)
                {
                    num += White.Length * 3;
                }

                if (Black != null)
                {
                    num += 3;
                }

                return num;
            }
        }

        /// <summary>
        /// Checks only that the arrays exist and share one length. It checks neither the array
        /// elements nor the Measurements field. The correction tables are checked only while the
        /// flag is set.
        /// </summary>
        public bool IsReadyData()
        {
            if ((Red == null) || (Green == null) || (Blue == null) || (White == null) || (Black == null))
            {
                return false;
            }

            // Red's length is the reference that the other three ramps must match.
            if ((Red.Length != Green.Length) || (Red.Length != Blue.Length) || (Red.Length != White.Length))
            {
                return false;
            }

            if (IsUseColorTemperatureCollectionArray)
            {
                if (ColorTemperatureCollectionArray.IsReadyData() == false)
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj) { return this.Equals(obj as CIExyYCollection); }
        public override int GetHashCode() { return 1; }

        /// <summary>
        /// Null-tolerant single-point compare: two nulls are equal, and null against an object is
        /// not.
        /// </summary>
        private bool Equals(CIExyY a, CIExyY b)
        {
            if (object.ReferenceEquals(a, null))
            {
                if (object.ReferenceEquals(b, null))
                {
                    return true;
                }
                return false;
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Arrays are equal when both are null, or when they have the same length and each slot
        /// compares equal under the point rule above.
        /// </summary>
        private bool Equals(CIExyY[] a, CIExyY[] b)
        {
            if (object.ReferenceEquals(a, null))
            {
                if (object.ReferenceEquals(b, null))
                {
                    return true;
                }
                return false;
            }

            if (object.ReferenceEquals(b, null)) { return false; }

            if (a.Length != b.Length) { return false; }

            for (int i = 0; i < a.Length; ++i)
            {
                if (!Equals(a[i], b[i])) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Measurements is not compared. The correction tables count only when both sides have the
        /// flag set, so sets that differ only in unused tables are equal.
        /// </summary>
        public bool Equals(CIExyYCollection other)
        {
            if (object.ReferenceEquals(other, null)) { return false; }
            if (object.ReferenceEquals(this, other)) { return true; }
            if (GetType() != other.GetType()) { return false; }

            if ((!Equals(Red, other.Red))
                || (!Equals(Green, other.Green))
                || (!Equals(Blue, other.Blue))
                || (!Equals(White, other.White))
                || (!Equals(Black, other.Black)))
            {
                return false;
            }

            if (IsUseColorTemperatureCollectionArray != other.IsUseColorTemperatureCollectionArray)
            {
                return false;
            }

            if (IsUseColorTemperatureCollectionArray)
            {
                // != routes to ColorTemperatureCollectionArrayCorrection equality, which compares
                // the tables one by one in order.
                if (ColorTemperatureCollectionArray != other.ColorTemperatureCollectionArray)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator ==(CIExyYCollection lhs, CIExyYCollection rhs)
        {
            if (object.ReferenceEquals(lhs, null))
            {
                if (object.ReferenceEquals(rhs, null))
                {
                    return true;
                }
                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(CIExyYCollection lhs, CIExyYCollection rhs) { return !(lhs == rhs); }

        public static CIExyYCollection FromStructure(CIExyYSTRUCT data)
        {
            // Nothing is read unless both signature and checksum pass, and any failure yields null
            // rather than a partial set.
            if (!data.IsOKSignature() || !data.IsOKChecksum())
            {
                return null;
            }

            if ((data.Red == null) || (data.Green == null) || (data.Blue == null))
            {
                return null;
            }

            // Header.Count holds measurements, not floats. Each channel therefore needs three
            // floats per step, so 15 steps need 45 floats, and Black always needs 3.
            int measurement = (int)data.Header.Count;
            int count = measurement * 3;

            if ((data.Red.Length != count) || (data.Green.Length != count) || (data.Blue.Length != count)
                || (data.White.Length != count) || (data.Black.Length != 3))
            {
                return null;
            }

            CIExyYCollection ret = new CIExyYCollection(measurement);

            // Step i comes from offsets 3i, 3i+1 and 3i+2 as x, y and Y. For example, step 2 reads
            // floats 6, 7 and 8.
            for (int i = 0; i < measurement; ++i)
            {
                ret.Red[i] = new CIExyY();
                ret.Red[i].x = data.Red[i * 3 + 0];
                ret.Red[i].y = data.Red[i * 3 + 1];
                ret.Red[i].Y = data.Red[i * 3 + 2];
            }

            for (int i = 0; i < measurement; ++i)
            {
                ret.Green[i] = new CIExyY();
                ret.Green[i].x = data.Green[i * 3 + 0];
                ret.Green[i].y = data.Green[i * 3 + 1];
                ret.Green[i].Y = data.Green[i * 3 + 2];
            }

            for (int i = 0; i < measurement; ++i)
            {
                ret.Blue[i] = new CIExyY();
                ret.Blue[i].x = data.Blue[i * 3 + 0];
                ret.Blue[i].y = data.Blue[i * 3 + 1];
                ret.Blue[i].Y = data.Blue[i * 3 + 2];
            }

            for (int i = 0; i < measurement; ++i)
            {
                ret.White[i] = new CIExyY();
                ret.White[i].x = data.White[i * 3 + 0];
                ret.White[i].y = data.White[i * 3 + 1];
                ret.White[i].Y = data.White[i * 3 + 2];
            }

            // The constructor already created Black, so its fields are written in place.
            ret.Black.x = data.Black[0];
            ret.Black.y = data.Black[1];
            ret.Black.Y = data.Black[2];

            return ret;
        }

        /// <summary>
        /// Reassembles BitConverter's bytes lowest first. The result carries the float's bit
        /// pattern, not its numeric value, which lets correction shorts hidden in float slots be
        /// recovered.
        /// </summary>
        private static UInt32 float2uint(float v)
        {
            UInt32 ret;
            byte[] q = BitConverter.GetBytes(v);
            ret = q[0];
            ret |= (uint)q[1] << 8;
            ret |= (uint)q[2] << 16;
            ret |= (uint)q[3] << 24;
            return ret;
        }

        /// <summary>
        /// Inverse of float2uint: the low byte comes first, so a uint packed here and read back
        /// through float2uint keeps every bit.
        /// </summary>
        private static float uint2float(UInt32 v)
        {
            byte[] d = new byte[]
            {
                (byte)((v & 0x000000FF)),
                (byte)((v & 0x0000FF00)>>8),
                (byte)((v & 0x00FF0000)>>16),
                (byte)((v & 0xFF000000)>>24)
            };

            return BitConverter.ToSingle(d, 0);
        }

        /// <summary>
        /// Walks the rows set by set: a header row, four ramps of the stated length, a black row,
        /// and then the correction rows when the header flag says so. A set that runs past Count
        /// stops the walk, and the sets parsed before it are still returned.
        /// </summary>
        public static CIExyYCollection[] FromStructure(LUTSTRUCT<float> data)
        {
            if (!data.IsOKSignature() || !data.IsOKChecksum())
            {
                return null;
            }

            List<CIExyYCollection> lstColors = new List<CIExyYCollection>();

            if ((data.Red == null) || (data.Green == null) || (data.Blue == null))
            {
                return null;
            }

            int count = (int)data.Count;
            if ((count <= 0) || (data.Red.Length != count) || (data.Green.Length != count) || (data.Blue.Length != count))
            {
                return null;
            }

            for (int i = 0; i < count;)
            {
                // Header row: Red holds the ramp length and Green holds the CIExyYSubitem flags,
                // both stored as floats. Blue carries 0 from the writer.
                int measurement = (int)data.Red[i];
                CIExyYSubitem subItem = (CIExyYSubitem)((int)data.Green[i]);
                bool hascolortemperaturecollection = false;
                if ((subItem & CIExyYSubitem.UseColorTemperatureCollectionArray) == CIExyYSubitem.UseColorTemperatureCollectionArray)
                {
                    hascolortemperaturecollection = true;
                }
                ++i;

                // After the header, a set needs four ramps plus black, which is 4m + 1 rows. For m
                // = 15 starting at row 1, 1 + 61 = 62, so a Count of 62 fits exactly.
                if (i + measurement * 4 + 1 > count)
                {
                    break;
                }

                // Sized from the data, so the correction tables also get m entries each.
                CIExyYCollection col = new CIExyYCollection((int)measurement);

                // One row spans all three channels: x sits in Red, y in Green and Y in Blue.
                for (int j = 0; j < measurement; ++j)
                {
                    col.Red[j] = new CIExyY();
                    col.Red[j].x = data.Red[i + j];
                    col.Red[j].y = data.Green[i + j];
                    col.Red[j].Y = data.Blue[i + j];
                }
                i += measurement;

                for (int j = 0; j < measurement; ++j)
                {
                    col.Green[j] = new CIExyY();
                    col.Green[j].x = data.Red[i + j];
                    col.Green[j].y = data.Green[i + j];
                    col.Green[j].Y = data.Blue[i + j];
                }
                i += measurement;

                for (int j = 0; j < measurement; ++j)
                {
                    col.Blue[j] = new CIExyY();
                    col.Blue[j].x = data.Red[i + j];
                    col.Blue[j].y = data.Green[i + j];
                    col.Blue[j].Y = data.Blue[i + j];
                }
                i += measurement;

                for (int j = 0; j < measurement; ++j)
                {
                    col.White[j] = new CIExyY();
                    col.White[j].x = data.Red[i + j];
                    col.White[j].y = data.Green[i + j];
                    col.White[j].Y = data.Blue[i + j];
                }
                i += measurement;

                col.Black = new CIExyY();
                col.Black.x = data.Red[i];
                col.Black.y = data.Green[i];
                col.Black.Y = data.Blue[i];
                ++i;

                if (hascolortemperaturecollection)
                {
                    // Each table takes m rows. With the default three tables and m = 15, that is
                    // 45 more rows. A set cut short here is dropped, not added.
                    if (i + measurement * col.ColorTemperatureCollectionArray.ColorTemperatureCorrections.Length > count)
                    {
                        break;
                    }

                    // The flag is set only after the length check passes, so a returned set never
                    // claims tables it did not read.
                    col.IsUseColorTemperatureCollectionArray = true;
                    for (int j = 0; j < col.ColorTemperatureCollectionArray.ColorTemperatureCorrections.Length; ++j)
                    {
                        for (int k = 0; k < measurement; k++)
                        {
                            // Recovers the stored bits and keeps the low 16 as the short. For
                            // example, -2 was written as 0xFFFFFFFE, and its low half 0xFFFE casts
                            // back to -2.
                            UInt32 r = float2uint(data.Red[i + k]);
                            UInt32 g = float2uint(data.Green[i + k]);
                            UInt32 b = float2uint(data.Blue[i + k]);

                            col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[j].Red[k] = (short)(r & 0xFFFF);
                            col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[j].Green[k] = (short)(g & 0xFFFF);
                            col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[j].Blue[k] = (short)(b & 0xFFFF);
                        }
                        i += measurement;
                    }
                }

                lstColors.Add(col);
            }
            return lstColors.ToArray();
        }

        /// <summary>
        /// A set that is not ready returns the structure exactly as Init left it, with no data
        /// arrays assigned here.
        /// </summary>
        public CIExyYSTRUCT GetCIExyYStructure()
        {
            CIExyYSTRUCT ret = new CIExyYSTRUCT();
            ret.Init();

            if (!IsReadyData())
            {
                return ret;
            }

            // Each channel holds x, y, Y triples, while the header records the step count. For 15
            // steps, Count is 15 and each array holds 45 floats.
            int count = Measurements * 3;
            ret.Header.Count = (uint)Measurements;
            ret.Red = new float[count];
            ret.Green = new float[count];
            ret.Blue = new float[count];
            ret.White = new float[count];
            ret.Black = new float[3];

            for (int i = 0; i < Measurements; ++i)
            {
                ret.Red[i * 3 + 0] = Red[i].x;
                ret.Red[i * 3 + 1] = Red[i].y;
                ret.Red[i * 3 + 2] = Red[i].Y;
            }

            for (int i = 0; i < Measurements; ++i)
            {
                ret.Green[i * 3 + 0] = Green[i].x;
                ret.Green[i * 3 + 1] = Green[i].y;
                ret.Green[i * 3 + 2] = Green[i].Y;
            }

            for (int i = 0; i < Measurements; ++i)
            {
                ret.Blue[i * 3 + 0] = Blue[i].x;
                ret.Blue[i * 3 + 1] = Blue[i].y;
                ret.Blue[i * 3 + 2] = Blue[i].Y;
            }

            for (int i = 0; i < Measurements; ++i)
            {
                ret.White[i * 3 + 0] = White[i].x;
                ret.White[i * 3 + 1] = White[i].y;
                ret.White[i * 3 + 2] = White[i].Y;
            }

            ret.Black[0] = Black.x;
            ret.Black[1] = Black.y;
            ret.Black[2] = Black.Y;

            // Set last, once every array holds its final values, so the checksum matches what
            // FromStructure will verify.
            ret.Header.Checksum = ret.CalculateChecksum();

            return ret;
        }

        /// <summary>
        /// Works in two passes, one to size the rows and one to fill them. If any set is not ready,
        /// the Init-only structure comes back at once, so no partial output is ever produced.
        /// </summary>
        public static LUTSTRUCT<float> GetLutStructure(CIExyYCollection[] cols)
        {
            LUTSTRUCT<float> ret = new LUTSTRUCT<float>();
            ret.Init();
            int dataSize = 0;
            foreach (CIExyYCollection col in cols)
            {
                if (!col.IsReadyData())
                {
                    return ret;
                }

                // Rows per set are the header, four ramps and black. For m = 15 that is 1 + 60 + 1
                // = 62, or 62 + 3 × 15 = 107 with three correction tables.
                dataSize += 1 + col.Red.Length * 4 + 1;
                if ((col.IsUseColorTemperatureCollectionArray) && (col.ColorTemperatureCollectionArray != null))
                {
                    dataSize += col.ColorTemperatureCollectionArray.ColorTemperatureCorrections.Length * col.Red.Length;
                }
            }

            ret.Count = (UInt32)dataSize;
            ret.Red = new float[dataSize];
            ret.Green = new float[dataSize];
            ret.Blue = new float[dataSize];
            int index = 0;

            foreach (CIExyYCollection col in cols)
            {
                int measurement = col.Red.Length;
                // Mirrors what FromStructure expects: the length goes in Red, the flags in Green
                // and 0 in Blue.
                ret.Red[index] = measurement;
                if (col.IsUseColorTemperatureCollectionArray)
                {
                    ret.Green[index] = (int)CIExyYSubitem.UseColorTemperatureCollectionArray;
                }
                else
                {
                    ret.Green[index] = 0;
                }
                ret.Blue[index] = 0;
                index++;

                for (int i = 0; i < measurement; ++i)
                {
                    ret.Red[index + i] = col.Red[i].x;
                    ret.Green[index + i] = col.Red[i].y;
                    ret.Blue[index + i] = col.Red[i].Y;
                }
                index += measurement;

                for (int i = 0; i < measurement; ++i)
                {
                    ret.Red[index + i] = col.Green[i].x;
                    ret.Green[index + i] = col.Green[i].y;
                    ret.Blue[index + i] = col.Green[i].Y;
                }
                index += measurement;

                for (int i = 0; i < measurement; ++i)
                {
                    ret.Red[index + i] = col.Blue[i].x;
                    ret.Green[index + i] = col.Blue[i].y;
                    ret.Blue[index + i] = col.Blue[i].Y;
                }
                index += measurement;

                for (int i = 0; i < measurement; ++i)
                {
                    ret.Red[index + i] = col.White[i].x;
                    ret.Green[index + i] = col.White[i].y;
                    ret.Blue[index + i] = col.White[i].Y;
                }
                index += measurement;

                ret.Red[index] = col.Black.x;
                ret.Green[index] = col.Black.y;
                ret.Blue[index] = col.Black.Y;
                index++;

                // Each short is cast to uint with sign extension, so -2 becomes 0xFFFFFFFE. It is
                // then stored as the float with those bits, and the reader recovers it from the
                // low 16 bits.
                if (col.IsUseColorTemperatureCollectionArray)
                {
                    for (int i = 0; i < col.ColorTemperatureCollectionArray.ColorTemperatureCorrections.Length; ++i)
                    {
                        for (int j = 0; j < measurement; ++j)
                        {
                            ret.Red[index + j] = uint2float((uint)col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[i].Red[j]);
                            ret.Green[index + j] = uint2float((uint)col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[i].Green[j]);
                            ret.Blue[index + j] = uint2float((uint)col.ColorTemperatureCollectionArray.ColorTemperatureCorrections[i].Blue[j]);
                        }
                        index += measurement;
                    }
                }
            }

            // Computed after every row is written, since a checksum taken earlier would miss later
            // rows.
            ret.Checksum = ret.CalculateChecksum();

            return ret;
        }

        /// <summary>
        /// Uses a layout different from the static overload: each channel array carries its own
        /// ramp as triples, then one third of the White ramp, with Black only at the end of Red.
        /// </summary>
        public LUTSTRUCT<float> GetLutStructure()
        {
            LUTSTRUCT<float> ret = new LUTSTRUCT<float>();

            ret.Init();

            if (!IsReadyData())
            {
                return ret;
            }

            // Integer division: 15 measurements give count 5 and totalCount = 45 + 15 + 3 = 63.
            // With 16 measurements, count is still 5 and White[15] is never written.
            int count = Measurements / 3;
            int totalCount = (Measurements) * 3 + count * 3 + 3;

            ret.Red = new float[totalCount];
            ret.Green = new float[totalCount];
            ret.Blue = new float[totalCount];

            // The channel's own ramp fills positions 3i to 3i+2.
            for (int i = 0; i < Measurements; ++i)
            {
                ret.Red[i * 3] = Red[i].x;
                ret.Red[i * 3 + 1] = Red[i].y;
                ret.Red[i * 3 + 2] = Red[i].Y;
            }

            // j advances by count per channel, so Red takes White[0..count), Green the next count
            // points and Blue the last count.
            int j = 0;
            for (int i = 0; i < count; ++i)
            {
                int d = Measurements * 3 + i * 3;
                ret.Red[d] = White[j + i].x;
                ret.Red[d + 1] = White[j + i].y;
                ret.Red[d + 2] = White[j + i].Y;
            }

            // Black goes only into Red's last triple, so Green and Blue keep their
            // zero-initialised tails.
            ret.Red[Measurements * 3 + count * 3] = Black.x;
            ret.Red[Measurements * 3 + count * 3 + 1] = Black.y;
            ret.Red[Measurements * 3 + count * 3 + 2] = Black.Y;

            for (int i = 0; i < Measurements; ++i)
            {
                ret.Green[i * 3] = Green[i].x;
                ret.Green[i * 3 + 1] = Green[i].y;
                ret.Green[i * 3 + 2] = Green[i].Y;
            }

            j += count;
            for (int i = 0; i < count; ++i)
            {
                int d = Measurements * 3 + i * 3;
                ret.Green[d] = White[j + i].x;
                ret.Green[d + 1] = White[j + i].y;
                ret.Green[d + 2] = White[j + i].Y;
            }

            for (int i = 0; i < Measurements; ++i)
            {
                ret.Blue[i * 3] = Blue[i].x;
                ret.Blue[i * 3 + 1] = Blue[i].y;
                ret.Blue[i * 3 + 2] = Blue[i].Y;
            }

            j += count;
            for (int i = 0; i < count; ++i)
            {
                int d = Measurements * 3 + i * 3;
                ret.Blue[d] = White[j + i].x;
                ret.Blue[d + 1] = White[j + i].y;
                ret.Blue[d + 2] = White[j + i].Y;
            }

            // Count is each channel array's length in floats, so 63 for 15 measurements.
            ret.Count = (UInt32)ret.Red.Length;

            ret.Checksum = ret.CalculateChecksum();

            return ret;
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the arrays, their CIExyY objects and the
        /// correction block, so editing any of them through one copy changes the other.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
