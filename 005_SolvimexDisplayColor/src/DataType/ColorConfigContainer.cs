/*
 * The colour profile as one XML file: one ColorConfig per output, keyed by the output technology's
 * name (OutputTechnology.ToString(), which ColorTools matches against each current path), the
 * enabled switch, and whether the user's own curves are used instead of the system ones.
 */
using System;
using System.Xml.Serialization;
using Solvimex.Utility.BaseType;

namespace Solvimex.Display.Color.DataType
{
    [XmlRoot("Solvimex.Display.Color.ColorConfigContainer")]
    public class ColorConfigContainer : XMLSerializable<ColorConfigContainer>
    {
        public SerializableDictionary<string, ColorConfig> Configs { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsUseUserConfig { get; set; }

        public ColorConfigContainer()
        {
            this.Configs = new SerializableDictionary<string, ColorConfig>();
            this.IsEnabled = false;
            this.IsUseUserConfig = false;
        }
    }
}
