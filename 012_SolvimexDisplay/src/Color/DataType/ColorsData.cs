/*
 * Holds a display's full color adjustment: four per-channel GammaData sets (white, red, green,
 * blue), hue and saturation ColorData values, and two caps enum settings. Constructors store
 * clones of what they are given, while the properties and indexers hand out and accept the live
 * component objects. Equality runs through GammaData's operators down to the ColorData components
 * and ignores the two caps fields. WriteXml and ReadXml rely on one fixed element order, so they
 * must be changed together, and Clone replaces each non-null component with its own clone.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Color.DataType
{
    [Serializable]
    public class ColorsData : IXmlSerializable, IEquatable<ColorsData>, ICloneable
    {
        /// <summary>
        /// Stores clones of every argument rather than the caller's objects, so no argument may be
        /// null, because Clone is called on each.
        /// </summary>
        public ColorsData(
            GammaData white,
            GammaData red,
            GammaData green,
            GammaData blue,
            ColorData hue,
            ColorData saturation)
        {
            _white = white.Clone();
            _red = red.Clone();
            _green = green.Clone();
            _blue = blue.Clone();
            _hue = hue.Clone();
            _saturation = saturation.Clone();
        }

        /// <summary>
        /// Hue and saturation are not taken from arguments here; each gets the same fixed ColorData
        /// setting that the white-only constructor uses.
        /// </summary>
        public ColorsData(GammaData white, GammaData red, GammaData green, GammaData blue)
        {
            _white = white.Clone();
            _red = red.Clone();
            _green = green.Clone();
            _blue = blue.Clone();
            _hue = new ColorData(0, 0, 0, 360, 1);
            _saturation = new ColorData(0, 0, -100, 100, 1);
        }

        /// <summary>
        /// Red, green and blue each start as a separate clone of white, so a channel can later be
        /// edited without changing white or the other channels' GammaData objects.
        /// </summary>
        public ColorsData(GammaData white)
        {
            _white = white.Clone();
            _red = white.Clone();
            _green = white.Clone();
            _blue = white.Clone();
            _hue = new ColorData(0, 0, 0, 360, 1);
            _saturation = new ColorData(0, 0, -100, 100, 1);
        }

        /// <summary>
        /// Every component is default-constructed, which gives XmlSerializer the parameterless
        /// constructor it needs before ReadXml fills the fields.
        /// </summary>
        public ColorsData()
        {
            _white = new GammaData();
            _red = new GammaData();
            _green = new GammaData();
            _blue = new GammaData();
            _hue = new ColorData();
            _saturation = new ColorData();
        }

        /// <summary>
        /// Afterwards White refers to a fresh copy of Red, whatever Green and Blue hold.
        /// </summary>
        public void SyncRGBtoWhite()
        {
            GammaData.CaluclateWhite(_red, _green, _blue, false);
            _white = _red.Clone();
        }

        /// <summary>
        /// Each channel receives its own Clone of white rather than the white object itself.
        /// </summary>
        public void SyncWhiteToRGB()
        {
            _red = _white.Clone();
            _green = _white.Clone();
            _blue = _white.Clone();
        }
        
        /// <summary>
        /// Resets the existing objects in place instead of replacing them, so code holding a
        /// component taken from the properties or indexers sees the reset values. The caps settings
        /// are left unchanged.
        /// </summary>
        public void ResetToDefault()
        {
            _white.ResetToDefault();
            _red.ResetToDefault();
            _green.ResetToDefault();
            _blue.ResetToDefault();
            _hue.Value = _hue.Default;
            _saturation.Value = _saturation.Default;
        }

        /// <summary>
        /// Same effect as the CapsColorChannel setter; the value is written and read by the XML
        /// methods but plays no part in Equals.
        /// </summary>
        public void SetCapsColorChannel(ColorChannel param)
        {
            _capscolorch = param;
        }

        public void SetCapsColorParam(ColorParam param)
        {
            _capscolorparam = param;
        }

        #region Non-Serializes Params

        /// <summary>
        /// These accessors return and store the component objects themselves with no cloning,
        /// unlike the constructors, so an object set here stays shared with the caller.
        /// </summary>
        [XmlIgnore]
        public GammaData White { get { return _white; } set { _white = value; } }
        [XmlIgnore]
        public GammaData Red { get { return _red; } set { _red = value; } }
        [XmlIgnore]
        public GammaData Green { get { return _green; } set { _green = value; } }
        [XmlIgnore]
        public GammaData Blue { get { return _blue; } set { _blue = value; } }
        [XmlIgnore]
        public ColorData Hue { get { return _hue; } set { _hue = value; } }
        [XmlIgnore]
        public ColorData Saturation { get { return _saturation; } set { _saturation = value; } }
        [XmlIgnore]
        public ColorChannel CapsColorChannel { get { return _capscolorch; } set { _capscolorch = value; } }
        [XmlIgnore]
        public ColorParam CapsColorParam { get { return _capscolorparam; } set { _capscolorparam = value; } }

        #endregion
        #region Operators
        /// <summary>
        /// The casts to object force reference null checks, because writing a == null directly
        /// would call this operator again and recurse without end. Two nulls are equal, one null is
        /// not, and otherwise Equals decides.
        /// </summary>
        public static bool operator == (ColorsData a, ColorsData b)
        {
            if ((object)a == null) return (object)b == null;
            if ((object)b == null) return false;
            return a.Equals(b);
        }

        /// <summary>
        /// Exact negation of ==: both null gives false, exactly one null gives true, and otherwise
        /// the result is the inverse of Equals.
        /// </summary>
        public static bool operator != (ColorsData a, ColorsData b)
        {
            return (object)a == null ? (object)b != null : (object)b == null || !a.Equals(b);
        }

        #endregion
        #region Override

        /// <summary>
        /// The GetType check makes an instance of a derived type unequal to a plain ColorsData,
        /// even when all components match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            return this.Equals((ColorsData)obj);
        }

        #endregion
        #region Interface

        #region IEqualityComparer

        /// <summary>
        /// Compares the four GammaData components through GammaData's ==, which checks gamma,
        /// brightness and contrast, and compares hue and saturation through ColorData's ==.
        /// CapsColorChannel and CapsColorParam are not compared, so two instances that differ only
        /// there are equal.
        /// </summary>
        public virtual bool Equals(ColorsData other)
        {
            if ((object)other == null) return false;
            return (_white == other._white) && (_red == other._red) && (_green == other._green) && 
                (_blue == other._blue) && (_hue == other._hue) && (_saturation == other._saturation);
        }

        #endregion
        #region IXmlSerializable
        /// <summary>
        /// True when red, green and blue each compare equal to white through GammaData's ==.
        /// </summary>
        [XmlIgnore]
        public bool IsSyncAllColors
        {
            get { return _white == _red && _white == _green && _white == _blue; }
        }

        /// <summary>
        /// Writes eight child elements in the order White, Red, Green, Blue, Hue, Saturation,
        /// CapsColorChannel, CapsColorParam, each wrapping the XmlSerializer output for that
        /// member. ReadXml expects exactly this sequence.
        /// </summary>
        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            var gammaSerializer = new XmlSerializer(typeof(GammaData));
            writer.WriteStartElement("White");
            gammaSerializer.Serialize(writer, _white);
            writer.WriteEndElement();
            writer.WriteStartElement("Red");
            gammaSerializer.Serialize(writer, _red);
            writer.WriteEndElement();
            writer.WriteStartElement("Green");
            gammaSerializer.Serialize(writer, _green);
            writer.WriteEndElement();
            writer.WriteStartElement("Blue");
            gammaSerializer.Serialize(writer, _blue);
            writer.WriteEndElement();
            var valueSerializer = new XmlSerializer(typeof(ColorData));
            writer.WriteStartElement("Hue");
            valueSerializer.Serialize(writer, _hue);
            writer.WriteEndElement();
            writer.WriteStartElement("Saturation");
            valueSerializer.Serialize(writer, _saturation);
            writer.WriteEndElement();
            var capsSerializer = new XmlSerializer(typeof(ColorChannel));
            writer.WriteStartElement("CapsColorChannel");
            capsSerializer.Serialize(writer, _capscolorch);
            writer.WriteEndElement();
            var capsSerializer2 = new XmlSerializer(typeof(ColorParam));
            writer.WriteStartElement("CapsColorParam");
            capsSerializer2.Serialize(writer, _capscolorparam);
            writer.WriteEndElement();
        }

        /// <summary>
        /// On an empty element nothing is read and the fields keep their current values. Otherwise
        /// the first Read steps from the wrapping start tag onto the first child, the eight members
        /// are read by name in the order WriteXml writes them, and ReadEndElement consumes the
        /// wrapper's closing tag.
        /// </summary>
        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                var gammaSerializer = new XmlSerializer(typeof(GammaData));
                if (!reader.Read())
                    throw new System.Xml.XmlException("Error in Deserialization");
                _white = ValueSerializeTool<GammaData>.Deserialize(reader, "White", gammaSerializer);
                _red = ValueSerializeTool<GammaData>.Deserialize(reader, "Red", gammaSerializer);
                _green = ValueSerializeTool<GammaData>.Deserialize(reader, "Green", gammaSerializer);
                _blue = ValueSerializeTool<GammaData>.Deserialize(reader, "Blue", gammaSerializer);
                var valueSerializer = new XmlSerializer(typeof(ColorData));
                _hue = ValueSerializeTool<ColorData>.Deserialize(reader, "Hue", valueSerializer);
                _saturation = ValueSerializeTool<ColorData>.Deserialize(reader, "Saturation", valueSerializer);
                var capsSerializer = new XmlSerializer(typeof(ColorChannel));
                _capscolorch = ValueSerializeTool<ColorChannel>.Deserialize(reader, "CapsColorChannel", capsSerializer);
                var capsSerializer2 = new XmlSerializer(typeof(ColorParam));
                _capscolorparam = ValueSerializeTool<ColorParam>.Deserialize(reader, "CapsColorParam", capsSerializer2);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// No schema is supplied; the XML shape is defined only by WriteXml and ReadXml.
        /// </summary>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// MemberwiseClone copies the two enum fields by value along with the component references.
        /// Each non-null component reference is then replaced by the result of its own Clone, so
        /// the copy and this instance hold separate GammaData objects.
        /// </summary>
        public ColorsData Clone()
        {
            ColorsData clone = (ColorsData)MemberwiseClone();
            if (_white != null)
                clone._white = _white.Clone();
            if (_red != null)
                clone._red = _red.Clone();
            if (_green != null)
                clone._green = _green.Clone();
            if (_blue != null)
                clone._blue = _blue.Clone();
            if (_hue != null)
                clone._hue = _hue.Clone();
            if (_saturation != null)
                clone._saturation = _saturation.Clone();
            return clone;
        }
        #endregion
        #region Non-Serializes Operator
        /// <summary>
        /// Only Hue and Saturation are mapped: any other ColorParam reads as null, and a write with
        /// it is ignored. The setter stores the given object without cloning.
        /// </summary>
        [XmlIgnore]
        public virtual ColorData this[ColorParam index]
        {
            get
            {
                switch (index)
                {
                    case ColorParam.Hue:
                        return _hue;
                    case ColorParam.Saturation:
                        return _saturation;
                }
                return null;
            }
            set
            {
                switch (index)
                {
                    case ColorParam.Hue:
                        _hue = value;
                        break;
                    case ColorParam.Saturation:
                        _saturation = value;
                        break;
                }
            }
        }
        /// <summary>
        /// ColorChannel.All maps to the white component. Other values read as null, and writes with
        /// them are ignored.
        /// </summary>
        [XmlIgnore]
        public virtual GammaData this[ColorChannel index]
        {
            get
            {
                switch (index)
                {
                    case ColorChannel.Red:
                        return _red;
                    case ColorChannel.Green:
                        return _green;
                    case ColorChannel.Blue:
                        return _blue;
                    case ColorChannel.All:
                        return _white;
                }
                return null;
            }
            set
            {
                switch (index)
                {
                    case ColorChannel.Red:
                        _red = value;
                        break;
                    case ColorChannel.Green:
                        _green = value;
                        break;
                    case ColorChannel.Blue:
                        _blue = value;
                        break;
                    case ColorChannel.All:
                        _white = value;
                        break;
                }
            }
        } 
        #endregion
        #endregion
        #region Private Method
        private void set(GammaData white, GammaData red, GammaData green, GammaData blue, ColorData hue, ColorData saturation)
        {
            _white = white;
            _red = red;
            _green = green;
            _blue = blue;
            _hue = hue;
            _saturation = saturation;
        }
        #endregion
        #region Private Values
        private GammaData _white;
        private GammaData _red;
        private GammaData _green;
        private GammaData _blue;
        private ColorData _hue;
        private ColorData _saturation;
        /// <summary>
        /// Caps settings are serialized and copied by Clone but are not part of equality.
        /// </summary>
        private ColorChannel _capscolorch;
        private ColorParam _capscolorparam;
        #endregion
    }
}
