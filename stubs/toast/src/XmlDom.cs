/*
 * Stand-in for the Windows toast API (not Windows code): the Windows.Data.Xml.Dom types that the toast code calls,
 * each over a System.Xml node.
 */
namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// This interface declares only AppendChild, while the Windows IXmlNode also has the other node
    /// members, such as NodeName and ChildNodes.
    /// </summary>
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
    }

    public sealed class XmlDocument
    {
        internal readonly System.Xml.XmlDocument Node = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            Node.LoadXml(xml);
        }

        public string GetXml()
        {
            return Node.OuterXml;
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Node.GetElementsByTagName(tagName));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(Node.CreateTextNode(data));
        }

        public IXmlNode SelectSingleNode(string xpath)
        {
            return Wrap(Node.SelectSingleNode(xpath));
        }

        internal static IXmlNode Wrap(System.Xml.XmlNode node)
        {
            if (node is System.Xml.XmlElement)
            {
                return new XmlElement((System.Xml.XmlElement)node);
            }
            if (node is System.Xml.XmlText)
            {
                return new XmlText((System.Xml.XmlText)node);
            }
            // Any other node, such as an attribute or comment, gives null in this stub, while the
            // Windows API returns it as its own IXmlNode type.
            return null;
        }

        internal static System.Xml.XmlNode Unwrap(IXmlNode node)
        {
            return (node is XmlElement) ? (System.Xml.XmlNode)((XmlElement)node).Node : ((XmlText)node).Node;
        }
    }

    public sealed class XmlElement : IXmlNode
    {
        internal readonly System.Xml.XmlElement Node;

        internal XmlElement(System.Xml.XmlElement node)
        {
            Node = node;
        }

        public void SetAttribute(string attributeName, string attributeValue)
        {
            Node.SetAttribute(attributeName, attributeValue);
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(XmlDocument.Unwrap(newChild));
            return newChild;
        }
    }

    public sealed class XmlText : IXmlNode
    {
        internal readonly System.Xml.XmlText Node;

        internal XmlText(System.Xml.XmlText node)
        {
            Node = node;
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(XmlDocument.Unwrap(newChild));
            return newChild;
        }
    }

    public sealed class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList _nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes)
        {
            _nodes = nodes;
        }

        public IXmlNode this[int index]
        {
            get { return XmlDocument.Wrap(_nodes[index]); }
        }
    }
}
