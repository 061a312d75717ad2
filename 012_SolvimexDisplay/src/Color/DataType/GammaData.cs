/*
 * Represents one channel's tone settings as three ColorData components: gamma, brightness and
 * contrast. ColorsData keeps four of these, one each for white, red, green and blue, and
 * GammaRampUInt16 reads their values to build ramp tables. Equality compares the three components,
 * Clone copies each of them, and the XML methods exchange them as Gamma, Brightness and Contrast
 * elements in that fixed order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{
    [Serializable]
    public class GammaData : IXmlSerializable, IEquatable<GammaData>, ICloneable
    {
        /// <summary>
        /// Calls Clone on each argument instead of keeping the caller's objects, so none of the
        /// three may be null.
        /// </summary>
        public GammaData(ColorData gamma, ColorData brightness, ColorData contrast)
        {
            _gamma = gamma.Clone();
            _brightness = brightness.Clone();
            _contrast = contrast.Clone();
        }

        /// <summary>
        /// Only gamma comes from the caller; brightness and contrast get fixed ColorData settings.
        /// </summary>
        public GammaData(ColorData gamma)
        {
            _gamma = gamma.Clone();
            _brightness = new ColorData(0, 0, -60, 100, 1);
            _contrast = new ColorData(50, 50, 40, 100, 1);
        }

        /// <summary>
        /// Parameterless form that XmlSerializer uses before ReadXml fills the fields.
        /// </summary>
        public GammaData()
        {
            _gamma = new ColorData();
            _brightness = new ColorData();
            _contrast = new ColorData();
        }

        /// <summary>
        /// Sets each component's Value back to its Default in place, so objects shared through the
        /// properties see the change.
        /// </summary>
        public void ResetToDefault()
        {
            _gamma.Value = _gamma.Default;
            _brightness.Value = _brightness.Default;
            _contrast.Value = _contrast.Default;
        }

        /// <summary>
        /// Returns r itself, not a copy, when r, g and b are all null or all equal by Equals. If r
        /// equals g but b differs, or if r is null while g is not, a new GammaData built from new
        /// ColorData(0) is returned instead. When all three are null, the result is null.
        /// </summary>
        public static GammaData CaluclateWhite(GammaData r, GammaData g, GammaData b, [Out] bool isok)
        {
            if (r == null && g == null || r != null && g != null && r.Equals(g))
            {
                if (r == null && b == null || r != null && b != null && r.Equals(b))
                    
                    return r;
            }

            return new GammaData(new ColorData(0));
        }

        #region non-Serialize property
        /// <summary>
        /// Gamma, Brightness and Contrast map to their components. Any other ColorParam reads as a
        /// fresh ColorData(0) that belongs to no field, so changes made to it are lost, and writes
        /// with such a key are ignored.
        /// </summary>
        [XmlIgnore]
        public virtual ColorData this[ColorParam index]
        {
            get
            {
                switch (index)
                {
                    case ColorParam.Gamma:
                        return _gamma;
                    case ColorParam.Brightness:
                        return _brightness;
                    case ColorParam.Contrast:
                        return _contrast;
                }
                return new ColorData(0);
            }
            set
            {
                switch (index)
                {
                    case ColorParam.Gamma:
                        _gamma = value;
                        break;
                    case ColorParam.Brightness:
                        _brightness = value;
                        break;
                    case ColorParam.Contrast:
                        _contrast = value;
                        break;
                }
            }
        }
        [XmlIgnore]
        public ColorData Gamma { get { return _gamma; } set { _gamma = value; } }
        [XmlIgnore]
        public ColorData Brightness { get { return _brightness; } set { _brightness = value; } }
        [XmlIgnore]
        public ColorData Contrast { get { return _contrast; } set { _contrast = value; } }
        #endregion
        #region Operator

        /// <summary>
        /// The object casts avoid re-entering this operator during the null checks; two non-null
        /// values are compared with Equals.
        /// </summary>
        public static bool operator == (GammaData a, GammaData b)
        {
            if ((object)a == null) return (object)b == null;
            if((object)b == null) return false;
            return a.Equals(b);
        }

        public static bool operator != (GammaData a, GammaData b)
        {
            return (object)a == null ? (object)b != null : (object)b == null || !a.Equals(b);
        }

        #endregion
        #region Override
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            return this.Equals((GammaData)obj);
        }
        #endregion
        #region Interface

        #region IEqualityComparer

        /// <summary>
        /// Compares gamma, contrast and brightness with ColorData's == operator; the exact-type
        /// check lives in Equals(object), not here.
        /// </summary>
        public virtual bool Equals(GammaData other)
        {
            if ((object)other == null) return false;
            return (_gamma == other._gamma) && (_contrast == other._contrast) && (_brightness == other._brightness);
        }

        #endregion
        #region IXmlSerializable

        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            var valueSerializer = new XmlSerializer(typeof(ColorData));
            writer.WriteStartElement("Gamma");
            valueSerializer.Serialize(writer, _gamma);
            writer.WriteEndElement();
            writer.WriteStartElement("Brightness");
            valueSerializer.Serialize(writer, _brightness);
            writer.WriteEndElement();
            writer.WriteStartElement("Contrast");
            valueSerializer.Serialize(writer, _contrast);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Does nothing for an empty element. Otherwise it steps into the first child, reads Gamma,
        /// Brightness and Contrast by name in the order WriteXml writes them, and consumes the
        /// wrapper's end tag.
        /// </summary>
        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                var valueSerializer = new XmlSerializer(typeof(ColorData));
                if (!reader.Read())
                    throw new System.Xml.XmlException("Error in Deserialization");
                _gamma = ValueSerializeTool<ColorData>.Deserialize(reader, "Gamma", valueSerializer);
                _brightness = ValueSerializeTool<ColorData>.Deserialize(reader, "Brightness", valueSerializer);
                _contrast = ValueSerializeTool<ColorData>.Deserialize(reader, "Contrast", valueSerializer);
                reader.ReadEndElement();
            }
        }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// MemberwiseClone yields a new GammaData, and each non-null component is then replaced by
        /// the result of its own Clone.
        /// </summary>
        public GammaData Clone()
        {
            GammaData clone = (GammaData)MemberwiseClone();
            if (_gamma != null)
                clone._gamma = _gamma.Clone();
            if (_brightness != null)
                clone._brightness = _brightness.Clone();
            if (_contrast != null)
                clone._contrast = _contrast.Clone();

            return clone;
        }
        #endregion

        #endregion
        #region Private Method
        private void set(ColorData gamma, ColorData brightness, ColorData contrast)
        {
            _gamma = gamma;
            _brightness = brightness;
            _contrast = contrast;
        }
        #endregion
        #region Private Value
        private ColorData _gamma;
        private ColorData _brightness;
        private ColorData _contrast;
        #endregion
    }
}
