/*
 * Reads a named setting from an XML element. The setting may be written as a child element or as
 * an attribute, and one pair of overloads falls back to the element's own text.
 */
using System;
using System.Xml.Linq;

namespace RPlusPluginCommon
{
    public static class XmlHelper
    {
        public static String GetChildOrAttribute(XElement element, String name)
        {
            return GetChildOrAttribute(element, name, name);
        }

        public static String GetChildOrAttribute(XElement element, String childName, String attrName)
        {
            // A child element is used before an attribute. For <a x="1"><x>2</x></a> the result is
            // "2". The string cast returns the child's text.
            XElement child = element.Element(childName);
            if (child != null)
            {
                return (String)child;
            }
            XAttribute attribute = element.Attribute(attrName);
            if (attribute != null)
            {
                return attribute.Value;
            }
            return null;
        }

        public static String GetChildOrAttributeOrContent(XElement element, String name)
        {
            return GetChildOrAttributeOrContent(element, name, name);
        }

        public static String GetChildOrAttributeOrContent(XElement element, String childName, String attrName)
        {
            String ret = GetChildOrAttribute(element, childName, attrName);
            if (ret != null)
            {
                return ret;
            }
            // The fallback is the element's full text, including text inside nested elements. An
            // empty element gives an empty string rather than null.
            return element.Value;
        }
    }
}
