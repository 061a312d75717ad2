/*
 * Turns display enumerations into fixed label strings and defines PointL, a signed X/Y pair with a
 * hand-written XML form. OutputType's static methods are plain lookups that fall back to an empty
 * string for any value without a case. PointL's WriteXml emits only X and Y child elements, and
 * the caller supplies the enclosing element. ReadXml reads them back in the same order through
 * ValueSerializeTool, so the two methods must change together.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Solvimex.Display.DataType;

namespace Solvimex.Display.DataType
{
    ///<summary>
    ///A placeholder class that provides static conversions functions
    ///</summary>
    public class OutputType
    {
        /// <summary>
        /// Some labels differ from member names: INTERNAL becomes "LCD" and HD15 becomes "RGB".
        /// Both DisplayPort members become "DisplayPort", so the text alone cannot tell embedded
        /// from external.
        /// </summary>
        public static string GetOutputTypeString(OutputTechnology t)
        {
            switch (t)
            {
            case OutputTechnology.Unknown:
                return "UNKNOWN";
            case OutputTechnology.INTERNAL:
                return "LCD";
            case OutputTechnology.HD15:
                return "RGB";
            case OutputTechnology.SVIDEO:
                return "SVIDEO";
            case OutputTechnology.COMPOSITE_VIDEO:
                return "COMPOSITE_VIDEO";
            case OutputTechnology.COMPONENT_VIDEO:
                return "COMPONENT_VIDEO";
            case OutputTechnology.DVI:
                return "DVI";
            case OutputTechnology.HDMI:
                return "HDMI";
            case OutputTechnology.LVDS:
                return "LVDS";

            case OutputTechnology.D_JPN:
                return "D_JPN";
            case OutputTechnology.SDI:
                return "SDI";
            case OutputTechnology.DISPLAYPORT_EXTERNAL:
                return "DisplayPort";
            case OutputTechnology.DISPLAYPORT_EMBEDDED:
                return "DisplayPort";
            case OutputTechnology.UDI_EXTERNAL:
                return "UDI_EXTERNAL";
            case OutputTechnology.UDI_EMBEDDED:
                return "UDI_EMBEDDED";
            case OutputTechnology.SDTVDONGLE:
                return "SDTVDONGLE";
            // A value without a case, such as an out-of-range integer cast to the enum, yields an
            // empty string rather than throwing.
            default:
                return "";
            }
        }
        
        /// <summary>
        /// Maps each of the four named rotations to an upper-case label; any other value gives an
        /// empty string.
        /// </summary>
        public static string GetRotationString(Rotation r)
        {
            switch (r)
            {
            case Rotation.Idintify:
                return "IDENTITY";
            case Rotation.Rotate90:
                return "ROTATE90";
            case Rotation.Rotate180:
                return "ROTATE180";
            case Rotation.Rotate270:
                return "ROTATE270";
            default:
                return "";
            }
        }

        /// <summary>
        /// Unknown has its own label, unlike an unmatched value, which gives an empty string.
        /// </summary>
        public static string GetColorString(ColorFormat c)
        {
            switch (c)
            {
            case ColorFormat.Unknown:
                return "Unknown";
            case ColorFormat._8bpp:
                return "8bpp";
            case ColorFormat._16bpp:
                return "16bpp";
            case ColorFormat._24bpp:
                return "24bpp";
            case ColorFormat._32bpp:
                return "32bpp";
            default:
                return "";
            }
        }
        public static string GetTopologyString(Topology id)
        {
            switch (id)
            {
            case Topology.Single:
                return "Single";
            case Topology.External:
                return "External";
            case Topology.Clone:
                return "Clone";
            // Extend is the only topology whose label differs from its member name, with an added
            // word and a space.
            case Topology.Extend:
                return "Extend Desktop";
            case Topology.Swap12:
                return "Swap12";
            case Topology.Twin:
                return "Twin";
            case Topology.Zoom:
                return "Zoom";
            default:
                return "";
            }
        }
    }

    [Serializable()]
    public partial struct PointL : IXmlSerializable
    {
        /// <summary>
        /// Set only by the constructor and by ReadXml; the public properties have no setters.
        /// </summary>
        private int _x;
        private int _y;

        public int X
        {
            get { return _x; }
        }

        public int Y
        {
            get { return _y; }
        }

        public PointL(int xx, int yy)
        {
            _x = xx;
            _y = yy;
        }

        /// <summary>
        /// A static method that takes any two boxed values and returns the negation of op_Equality
        /// on the same pair.
        /// </summary>
        public static bool op_Inequality(ValueType a, ValueType b)
        {
            return (!op_Equality(a, b));
        }

        public override string ToString()
        {
            // Each coordinate gets a plus prefix whatever its sign, so (3, -4) becomes "+3+-4".
            return string.Format("+{0}+{1}", X, Y);
        }

        /// <summary>
        /// Writes only child elements, because XmlSerializer has already opened the element for the
        /// PointL itself. X always comes before Y, and ReadXml relies on that order.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Limit serializer to only what we want. Doesn't involve namespace to be compact.
            XmlSerializer intserializer = new XmlSerializer(typeof(int));
            writer.WriteStartElement("X");
            intserializer.Serialize(writer, _x);
            writer.WriteEndElement();
            writer.WriteStartElement("Y");
            intserializer.Serialize(writer, _y);
            writer.WriteEndElement();
        }

        /// <summary>
        /// On a self-closing element nothing is read and the fields keep their current values.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                // Moves from the wrapper's start tag onto its first child; a false result means
                // the input ended there.
                if (!reader.Read())
                {
                    throw new XmlException("Error in Deserialization");
                }
                XmlSerializer intserializer = new XmlSerializer(typeof(int));
                // ValueSerializeTool checks element names, so input with Y before X makes
                // ReadStartElement throw.
                _x = ValueSerializeTool<int>.Deserialize(reader, "X", intserializer);
                _y = ValueSerializeTool<int>.Deserialize(reader, "Y", intserializer);
                
                // Read End Tag 
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// No schema is supplied; returning null is what IXmlSerializable expects here.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return (null);
        }
    }
}
