// Stand-in for the framework's XML persistence in namespace RFC: a typed wrapper over XElement and a document with metadata.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace RFC
{
    /// <summary>Objects that write themselves into and read themselves from an XObjectElement.</summary>
    public partial interface IXMLConvertible
    {
        XObjectElement toXML(XObjectElement xElement, XDocumentWithMetadata xDoc);
        void fromXML(XObjectElement xElement, XDocumentWithMetadata xDoc);
    }

    /// <summary>Objects whose values can be converted from one unit system to another.</summary>
    public partial interface IUnitConvertable
    {
        void ConvertToUnit(Units oldUnit, Units newUnit);
    }

    /// <summary>
    /// An XML element holding either a value (text, with its type name in the "type" attribute) or child elements.
    /// Item(key, value) stores a typed value in a child element named key; when the child already exists
    /// (an element that was read or written before) it returns the stored value instead, so the same call
    /// writes in toXML and reads with a default in fromXML.
    /// </summary>
    public partial class XObjectElement
    {
        private const string TypeAttribute = "type";

        /// <summary>Set when a stored value could not be converted back to the requested type.</summary>
        public static bool hadIssue;

        private readonly bool _loaded;

        /// <summary>The underlying XML element.</summary>
        public XElement Element { get; }

        public XObjectElement(string name, Type type)
        {
            Element = new XElement(XmlConvert.EncodeLocalName(name));
            if (type != null)
            {
                Element.SetAttributeValue(TypeAttribute, type.ToString());
            }
        }

        public XObjectElement(string name, Type type, object value)
            : this(name, type)
        {
            Element.Value = ToText(value);
        }

        /// <summary>Wraps an element read from a file; missing items then read as their defaults.</summary>
        public XObjectElement(XElement element)
            : this(element, true)
        {
        }

        private XObjectElement(XElement element, bool loaded)
        {
            Element = element;
            _loaded = loaded;
        }

        public string Name
        {
            get { return XmlConvert.DecodeName(Element.Name.LocalName); }
        }

        /// <summary>Type name stored with the element.</summary>
        public string ValueType
        {
            get { return (string)Element.Attribute(TypeAttribute); }
            set { Element.SetAttributeValue(TypeAttribute, value); }
        }

        /// <summary>Text value of the element.</summary>
        public string Value
        {
            get { return Element.Value; }
            set { Element.Value = value ?? ""; }
        }

        public void Add(XObjectElement child)
        {
            if (child != null)
            {
                Element.Add(child.Element);
            }
        }

        /// <summary>First child element with the given name, or null when there is none.</summary>
        public XObjectElement ObjectElement(string name)
        {
            XElement child = Element.Element(XmlConvert.EncodeLocalName(name));
            return child == null ? null : new XObjectElement(child, _loaded);
        }

        /// <summary>All child elements in document order.</summary>
        public IEnumerable<XObjectElement> ObjectElements()
        {
            return Element.Elements().Select(e => new XObjectElement(e, _loaded)).ToList();
        }

        /// <summary>
        /// Returns the value stored under key converted to T. When there is no such item, a written element
        /// stores the given value and a loaded element leaves itself unchanged; both return the given value.
        /// </summary>
        public T Item<T>(string key, T value)
        {
            XElement child = Element.Element(XmlConvert.EncodeLocalName(key));
            if (child != null)
            {
                try
                {
                    return (T)FromElement(child, typeof(T));
                }
                catch (Exception)
                {
                    hadIssue = true;
                    return value;
                }
            }
            if (!_loaded)
            {
                Element.Add(ToElement(key, typeof(T), value));
            }
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is XObjectElement other && ReferenceEquals(other.Element, Element);
        }

        public override int GetHashCode()
        {
            return Element.GetHashCode();
        }

        public override string ToString()
        {
            return Element.ToString();
        }

        #region Value conversion

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(object)
                || TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return s;
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable fmt when !(value is Enum): return fmt.ToString(null, CultureInfo.InvariantCulture);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
            if (!(value is Enum) && converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertToInvariantString(value);
            }
            return value.ToString();
        }

        private static object FromText(string text, Type type)
        {
            Type inner = Nullable.GetUnderlyingType(type);
            if (inner != null)
            {
                return string.IsNullOrEmpty(text) ? null : FromText(text, inner);
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                FieldInfo labelled = type.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.GetCustomAttribute<DescriptionWithFileLabelAttribute>()?.FileLabel == text);
                return labelled != null ? labelled.GetValue(null) : Enum.Parse(type, text, true);
            }
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            if (type == typeof(bool))
            {
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        private static IEnumerable<PropertyInfo> ValueProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType));
        }

        private static XElement ToElement(string key, Type type, object value)
        {
            Type actual = value?.GetType() ?? type;
            XElement e = new XElement(XmlConvert.EncodeLocalName(key), new XAttribute(TypeAttribute, actual.ToString()));
            if (value == null || IsSimple(actual))
            {
                e.Value = ToText(value);
            }
            else
            {
                // Composite values (points, vectors ...) are written as their settable simple properties.
                foreach (PropertyInfo p in ValueProperties(actual))
                {
                    e.Add(ToElement(p.Name, p.PropertyType, p.GetValue(value)));
                }
            }
            return e;
        }

        private static object FromElement(XElement e, Type type)
        {
            if (IsSimple(type) || !e.HasElements)
            {
                return FromText(e.Value, type);
            }
            object result = Activator.CreateInstance(type);
            foreach (PropertyInfo p in ValueProperties(type))
            {
                XElement child = e.Element(XmlConvert.EncodeLocalName(p.Name));
                if (child != null)
                {
                    p.SetValue(result, FromElement(child, p.PropertyType));
                }
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// An XML document with a metadata table (version labels and other strings) and a table of arbitrary
    /// objects shared by readers and writers while a document is processed.
    /// </summary>
    public partial class XDocumentWithMetadata
    {
        private const string RootName = "DocumentWithMetadata";

        public Dictionary<string, string> Metadata { get; } = new Dictionary<string, string>();
        public Dictionary<string, object> ArbitraryData { get; } = new Dictionary<string, object>();

        public void addVersionMetadata(string label, double version, string format = "F3")
        {
            Metadata[label] = version.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>The version stored under label, or NaN when there is none.</summary>
        public double getVersionMetadata(string label)
        {
            return Metadata.TryGetValue(label, out string s)
                && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN;
        }

        private XDocument ToDocument(XObjectElement root)
        {
            XElement meta = new XElement("Metadata",
                Metadata.Select(kv => new XElement("Entry", new XAttribute("key", kv.Key), new XAttribute("value", kv.Value ?? ""))));
            return new XDocument(new XElement(RootName, meta, new XElement("Content", root.Element)));
        }

        private XObjectElement FromDocument(XDocument doc)
        {
            if (doc.Root == null || doc.Root.Name.LocalName != RootName)
            {
                return null;
            }
            Metadata.Clear();
            XElement meta = doc.Root.Element("Metadata");
            if (meta != null)
            {
                foreach (XElement entry in meta.Elements("Entry"))
                {
                    Metadata[(string)entry.Attribute("key")] = (string)entry.Attribute("value");
                }
            }
            XElement content = doc.Root.Element("Content")?.Elements().FirstOrDefault();
            return content == null ? null : new XObjectElement(content);
        }

        /// <summary>Writes the metadata and the root element to a file.</summary>
        public bool Save(string path, XObjectElement root, out string log)
        {
            log = "";
            try
            {
                ToDocument(root).Save(path);
                return true;
            }
            catch (Exception ex)
            {
                log = ex.Message;
                return false;
            }
        }

        /// <summary>Writes the metadata and the root element to a stream, which stays open.</summary>
        public bool Save(Stream stream, XObjectElement root, out string log)
        {
            log = "";
            try
            {
                ToDocument(root).Save(stream);
                return true;
            }
            catch (Exception ex)
            {
                log = ex.Message;
                return false;
            }
        }

        /// <summary>Reads a file written by Save; returns its root element, or null when the file has no metadata wrapper.</summary>
        public XObjectElement Load(string path, out string log)
        {
            log = "";
            return FromDocument(XDocument.Load(path));
        }

        /// <summary>Reads a stream written by Save; returns its root element, or null when it has no metadata wrapper.</summary>
        public XObjectElement Load(Stream stream, out string log)
        {
            log = "";
            return FromDocument(XDocument.Load(stream));
        }
    }
}
