/*
 * Groups NumOfWPS correction tables, three by default, each sized to the owning collection's ramp
 * length. CIExyYCollection holds one of these and packs or unpacks its tables in array order, so
 * that order is the order of the rows in the lookup table. The block is ready only when every slot
 * holds a ready table. Equality compares the slots in order, and GetColorTemperatureStructure
 * copies every value into a separate structure.
 */
using System;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.DataType
{
    [XmlRoot("Solvimex.Display.Color.DataType.ColorTemperatureCollectionArrayCorrection")]
    public class ColorTemperatureCollectionArrayCorrection : XMLSerializable<ColorTemperatureCollectionArrayCorrection>, IEquatable<ColorTemperatureCollectionArrayCorrection>
    {
        /// <summary>
        /// Initialised before either constructor body runs, so both constructors allocate this many
        /// slots. Since CIExyYCollection multiplies its row count by the slot count, raising it to
        /// 4 adds 15 rows per 15-step set.
        /// </summary>
        public int NumOfWPS = 3;
        public ColorTemperatureCorrection[] ColorTemperatureCorrections;

        public ColorTemperatureCollectionArrayCorrection()
        {
            ColorTemperatureCorrections = new ColorTemperatureCorrection[NumOfWPS];
            for (int i = 0; i < ColorTemperatureCorrections.Length; ++i)
            {
                ColorTemperatureCorrections[i] = new ColorTemperatureCorrection();
            }
        }

        /// <summary>
        /// arraysize sets each table's length, never the number of tables.
        /// </summary>
        public ColorTemperatureCollectionArrayCorrection(int arraysize)
        {
            ColorTemperatureCorrections = new ColorTemperatureCorrection[NumOfWPS];
            for (int i = 0; i < ColorTemperatureCorrections.Length; ++i)
            {
                ColorTemperatureCorrections[i] = new ColorTemperatureCorrection(arraysize);
            }
        }

        public bool IsReadyData()
        {
            if(ColorTemperatureCorrections == null)
            {
                return false;
            }

            foreach (ColorTemperatureCorrection cc in ColorTemperatureCorrections)
            {
                // A null slot makes the whole block not ready, which keeps the following
                // IsReadyData call from running on null. The == here uses the overloaded operator,
                // which returns true for null.
                if (cc == null)
                {
                    return false;
                }

                if (cc.IsReadyData() == false)
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj) { return this.Equals(obj as ColorTemperatureCollectionArrayCorrection); }
        public override int GetHashCode() { return 1; }
        
        /// <summary>
        /// Null-tolerant single-table compare: two nulls are equal, and null against a table is
        /// not.
        /// </summary>
        private bool Equals(ColorTemperatureCorrection a, ColorTemperatureCorrection b)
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
        /// Slot arrays are equal when both are null, or when they have the same length and each
        /// pair of tables compares equal.
        /// </summary>
        private bool Equals(ColorTemperatureCorrection[] a, ColorTemperatureCorrection[] b)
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
        
        public bool Equals(ColorTemperatureCollectionArrayCorrection other)
        {
            if (object.ReferenceEquals(other, null)) { return false; }
            if (object.ReferenceEquals(this, other)) { return true; }
            if (GetType() != other.GetType()) { return false; }

            // NumOfWPS is not compared. Only the slot arrays decide equality.
            if ((!Equals(ColorTemperatureCorrections, other.ColorTemperatureCorrections)))
            {
                return false;
            }
            
            return true;
        }

        public static bool operator ==(ColorTemperatureCollectionArrayCorrection lhs, ColorTemperatureCollectionArrayCorrection rhs)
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

        public static bool operator !=(ColorTemperatureCollectionArrayCorrection lhs, ColorTemperatureCollectionArrayCorrection rhs) { return !(lhs == rhs); }
        
        /// <summary>
        /// Call only when IsReadyData holds: a null slot, or an array shorter than its table's
        /// Measurements, makes the copy throw. Values go into newly allocated arrays, so later
        /// edits to the tables do not reach the returned structure.
        /// </summary>
        public COLORTEMPERATURESTRUCT GetColorTemperatureStructure()
        {
            COLORTEMPERATURESTRUCT ret = new COLORTEMPERATURESTRUCT();
            ret.CollectionArray = new COLORTEMPERATURESTRUCT.COLORTEMPERATURECOLLECTION[ColorTemperatureCorrections.Length];

            for (int i = 0; i < ColorTemperatureCorrections.Length; ++i)
            {
                ret.CollectionArray[i].Red = new short[ColorTemperatureCorrections[i].Measurements];
                ret.CollectionArray[i].Green = new short[ColorTemperatureCorrections[i].Measurements];
                ret.CollectionArray[i].Blue = new short[ColorTemperatureCorrections[i].Measurements];

                for (int j = 0; j < ColorTemperatureCorrections[i].Measurements; ++j)
                {
                    ret.CollectionArray[i].Red[j] = ColorTemperatureCorrections[i].Red[j];
                    ret.CollectionArray[i].Green[j] = ColorTemperatureCorrections[i].Green[j];
                    ret.CollectionArray[i].Blue[j] = ColorTemperatureCorrections[i].Blue[j];
                }
            }

            return ret;
        }
    }
}
