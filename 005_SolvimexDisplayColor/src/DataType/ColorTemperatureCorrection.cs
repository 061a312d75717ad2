/*
 * Holds one correction table as three parallel arrays of 16-bit signed values, one per channel,
 * each expected to hold Measurements entries. IsReadyData checks that the arrays exist and have
 * exactly that length. Equality compares the three arrays element by element and ignores the
 * Measurements field.
 */
using System;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.DataType
{
    [XmlRoot("Solvimex.Display.Color.DataType.ColorTemperatureCorrection")]
    public class ColorTemperatureCorrection : XMLSerializable<ColorTemperatureCorrection>, IEquatable<ColorTemperatureCorrection>
    {
        /// <summary>
        /// The default of 15 equals CIExyYCollection's default, so a collection built without a
        /// size gets tables with one entry per ramp step.
        /// </summary>
        public int Measurements = 15;
        public short[] Red;
        public short[] Green;
        public short[] Blue;

        public ColorTemperatureCorrection()
        {
            Red = new short[Measurements];
            Green = new short[Measurements];
            Blue = new short[Measurements];
        }

        public ColorTemperatureCorrection(int arraysize)
        {
            // Set before allocation because the arrays are sized from it.
            Measurements = arraysize;           
            Red = new short[Measurements];
            Green = new short[Measurements];
            Blue = new short[Measurements];
        }

        public bool IsReadyData()
        {
            if ((Red == null) || (Green == null) || (Blue == null))
            {
                return false;
            }

            // Arrays assigned after construction must still match Measurements, or the table
            // counts as not ready.
            if ((Red.Length != Measurements) || (Green.Length != Measurements) || (Blue.Length != Measurements))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj) { return this.Equals(obj as ColorTemperatureCorrection); }
        public override int GetHashCode() { return 1; }

        /// <summary>
        /// Two nulls are equal, and null against an array is not. Otherwise the lengths must match
        /// and every value must be identical.
        /// </summary>
        private bool Equals(short[] a, short[] b)
        {
            if ((a == null) && (b == null))
            {
                return true;
            }

            if ((a == null) && (b != null))
            {
                return false;
            }

            if ((a != null) && (b == null))
            {
                return false;
            }

            if (a.Length != b.Length) { return false; }

            for (int i = 0; i < a.Length; ++i)
            {
                if (a[i] != b[i]) { return false; } 
            }
            
            return true;
        }

        public bool Equals(ColorTemperatureCorrection other)
        {
            if (object.ReferenceEquals(other, null)) { return false; }
            if (object.ReferenceEquals(this, other)) { return true; }
            if (GetType() != other.GetType()) { return false; }

            if (!Equals(Red, other.Red))
            {
                return false;
            }

            if (!Equals(Green, other.Green))
            {
                return false;
            }
            
            if (!Equals(Blue, other.Blue))
            {
                return false;
            }

            return true;
        }

        public static bool operator ==(ColorTemperatureCorrection lhs, ColorTemperatureCorrection rhs)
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

        public static bool operator !=(ColorTemperatureCorrection lhs, ColorTemperatureCorrection rhs) { return !(lhs == rhs); }
    }
}
