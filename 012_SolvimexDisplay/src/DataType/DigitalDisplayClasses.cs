/*
 * Wraps single values in named XML elements and lets a class save itself to an XML file and load
 * itself back. ValueSerializeTool writes a value inside an element with a chosen name and reads it
 * back in the same shape, which is how PointL and Region2D store X and Y. ValueSerializable builds
 * its XmlSerializer for T but serializes this, so a subclass must pass its own type as T.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Xml.Serialization;

using Solvimex.Display.DataType;
using Solvimex.BIOS;

namespace Solvimex.Display.DataType
{
	/// <summary>
	/// This class provides a way for a particular value to be saved and 
	/// loaded from the hard disk regardless of its primitive type.
	/// </summary>
	/// <typeparam name="T">The type to be XML Serializable</typeparam>
	internal class ValueSerializeTool<T>
	{
		/// <summary>
		/// Writes a start tag with the given name, puts the serializer's own root element for the
		/// value inside it, then closes the tag; name "X" and int 5 give an int element holding 5
		/// inside an X element.
		/// </summary>
		public static void Serialize(XmlWriter writer, string name, T value, XmlSerializer serializer)
		{
			writer.WriteStartElement(name);
			serializer.Serialize(writer, value);
			writer.WriteEndElement();
		}

		/// <summary>
		/// When the reader is not on a start tag, for example already on the parent's end tag,
		/// nothing is consumed and default(T) comes back, which is 0 for the int and uint callers.
		/// </summary>
		public static T Deserialize(XmlReader reader, string element, XmlSerializer serializer)
		{
			T newobject = default(T);

			if (reader.IsStartElement())
			{
				reader.ReadStartElement(element);
				bool isemptyelement = reader.IsEmptyElement;
				newobject = (T)(serializer.Deserialize(reader));
				// A self-closing inner element may leave the reader short of the wrapper's end
				// tag; Skip steps over the remaining node so ReadEndElement finds that tag.
				if (isemptyelement && reader.NodeType != XmlNodeType.EndElement)
				{
					reader.Skip();
				}
				// Consuming the end tag leaves the reader on the next sibling, so X and then Y can
				// be read with two consecutive calls.
				reader.ReadEndElement();
			}
			return (newobject);
		}

	}

    public abstract class ValueSerializable<T>
    {
        private static T DeserializeObject(string pXmlizedString)
        {
            XmlSerializer xs = new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(pXmlizedString));
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

            return (T)xs.Deserialize(memoryStream);
        }

        /// <summary>
        /// Creates or overwrites filename as UTF-8 XML, indented by two spaces, with each attribute
        /// on its own line.
        /// </summary>
        public void SaveToXMLFile(string filename)
        {
            XmlSerializer xmlserializer = new XmlSerializer(typeof(T));

            XmlWriterSettings ws = new XmlWriterSettings();
            ws.Indent = true;
            ws.IndentChars = "  ";
            ws.NewLineOnAttributes = true;
            ws.Encoding = System.Text.Encoding.UTF8;
            using (XmlWriter writer = XmlWriter.Create(filename, ws))
            {
                xmlserializer.Serialize(writer, this);
                writer.Close();
            }
        }

        /// <summary>
        /// A missing file yields default(T), which is null for a class. An existing file that does
        /// not hold a valid T makes Deserialize throw, and the using block still closes the stream.
        /// </summary>
        public static T LoadFromXMLFile(string filename)
        {
            if (!File.Exists(filename))
            { 
                return (default(T)); 
            }

            using (System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                XmlSerializer xmlserializer = new XmlSerializer(typeof(T));
                T item = (T)xmlserializer.Deserialize(fs);
                fs.Close();
                return (item);
            }
        }
    }
}
