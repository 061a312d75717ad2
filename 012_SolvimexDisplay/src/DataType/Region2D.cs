/*
 * Defines Region2D, an unsigned X/Y pair ordered through operator-style static methods. It uses
 * the same XML layout as PointL: X and Y child elements, written and read in that order through
 * ValueSerializeTool.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Solvimex.Display.DataType;

namespace Solvimex.Display.DataType
{
    [Serializable()]
    public partial struct Region2D:IComparable, IXmlSerializable
    {
        private uint _x;
        private uint _y;

        public uint X
        {
            get { return _x; }
        }

        public uint Y
        {
            get { return _y; }
        }

        public Region2D(uint xx, uint yy)
        {
            _x = xx;
            _y = yy;
        }

        public static bool op_Inequality(ValueType a, ValueType b)
        {
            return (!op_Equality(a, b));
        }

        /// <summary>
        /// Equal values are never less. Otherwise the result is the negation of op_GreaterThan, so
        /// the ordering depends on op_Equality and op_GreaterThan agreeing with each other.
        /// </summary>
        public static bool op_LessThan(ValueType a, ValueType b)
        {
            if (op_Equality(a, b)) return (false);
            return (!op_GreaterThan(a, b));
        }

        public override string ToString()
        {
            // Same format as PointL; (640, 480) gives "+640+480", and unsigned fields never
            // produce a minus sign.
            return string.Format("+{0}+{1}", X, Y);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Limit serializer to only what we want. Doesn't involve namespace to be compact.
            XmlSerializer uintserializer = new XmlSerializer(typeof(uint));
            writer.WriteStartElement("X");
            uintserializer.Serialize(writer, _x);
            writer.WriteEndElement();
            writer.WriteStartElement("Y");
            uintserializer.Serialize(writer, _y);
            writer.WriteEndElement();
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                if (!reader.Read())
                {
                    throw new XmlException("Error in Deserialization");
                }

                XmlSerializer uintserializer = new XmlSerializer(typeof(uint));
                _x = ValueSerializeTool<uint>.Deserialize(reader, "X", uintserializer);
                // Read after X, matching the order WriteXml uses.
                _y = ValueSerializeTool<uint>.Deserialize(reader, "Y", uintserializer);

                // Read End Tag 
                reader.ReadEndElement();
            }
        }

        public XmlSchema GetSchema()
        {
            return (null);
        }
    }
}
