/*
 * Holds one colour measurement as CIE xyY values: x and y are chromaticity, and Y is luminance.
 * Two instances are equal only when they are the same runtime type and all three floats match
 * exactly. The == operator runs that same check and treats two nulls as equal.
 */
using System;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.DataType
{
    [XmlRoot("Solvimex.Display.Color.DataType.CIExyY")]
    public class CIExyY : XMLSerializable<CIExyY>, IEquatable<CIExyY>
    {
        public float x { get; set; }
        public float y { get; set; }
        public float Y { get; set; }

        public CIExyY()
        {
            x = 0;
            y = 0;
            this.Y = 0;
        }

        public override bool Equals(object obj) { return this.Equals(obj as CIExyY); }
        /// <summary>
        /// Every instance returns the same hash, so objects that compare equal always agree on it.
        /// </summary>
        public override int GetHashCode() { return 1; }

        public bool Equals(CIExyY other)
        {
            if (object.ReferenceEquals(other, null)) { return false; }
            if (object.ReferenceEquals(this, other)) { return true; }
            // A derived-type instance never equals a base instance, even with identical values.
            if (GetType() != other.GetType()) { return false; }

            // Exact float comparison, so readings that differ only by rounding count as different.
            if ((x != other.x) || (y != other.y) || (Y != other.Y))
            {
                return false;
            }

            return true;
        }

        public static bool operator ==(CIExyY lhs, CIExyY rhs)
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

        public static bool operator !=(CIExyY lhs, CIExyY rhs) { return !(lhs == rhs); }
    }
}
