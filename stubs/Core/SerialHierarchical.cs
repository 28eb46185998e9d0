// Stand-in for the framework's binary hierarchical persistence in namespace RFC: positional values and nested objects, with a metadata table.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace RFC
{
    /// <summary>Objects that write themselves into and read themselves from a serial hierarchical object.</summary>
    public partial interface ISerialHierarchicalConvertible
    {
        SerialHierarchicalObjectElement toSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc);
        void fromSerialObject(SerialHierarchicalObjectElement shObject, SerialHierarchicalDocumentWithMetadata shDoc);
    }

    /// <summary>
    /// A labelled object holding a sequence of values and child objects. Values are read back in the order
    /// they were written.
    /// </summary>
    public partial class SerialHierarchicalObjectElement
    {
        private readonly List<object> _items = new List<object>();
        private int _position;

        public SerialHierarchicalObjectElement(string label)
        {
            Label = label;
        }

        /// <summary>The label the object was written with.</summary>
        public string Label { get; }

        /// <summary>The document this object belongs to (tracks the innermost open object).</summary>
        internal SerialHierarchicalDocumentWithMetadata Document { get; set; }

        #region Writing

        public void Write(bool value) { _items.Add(value); }
        public void Write(byte value) { _items.Add(value); }
        public void Write(int value) { _items.Add(value); }
        public void Write(double value) { _items.Add(value); }
        public void Write(string value) { _items.Add(value ?? ""); }

        /// <summary>Writes an enum value as its Int32 value.</summary>
        public void WriteEnum(Enum value)
        {
            _items.Add(Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }

        /// <summary>Starts a child object; values written to the returned object belong to it.</summary>
        public SerialHierarchicalObjectElement beginWriteNewObject(string label)
        {
            SerialHierarchicalObjectElement child = new SerialHierarchicalObjectElement(label) { Document = Document };
            _items.Add(child);
            Document?.Enter(this, child);
            return child;
        }

        /// <summary>Closes the child object started last.</summary>
        public void endWriteNewObject()
        {
            Document?.Leave(this);
        }

        #endregion

        #region Reading

        /// <summary>True when every value and child of this object has been read.</summary>
        public bool getIsEndOfObject()
        {
            return _position >= _items.Count;
        }

        private object Next()
        {
            if (_position >= _items.Count)
            {
                throw new EndOfStreamException("No more values in object '" + Label + "'.");
            }
            Document?.Leave(this);
            return _items[_position++];
        }

        public bool ReadBoolean() { return Convert.ToBoolean(Next(), CultureInfo.InvariantCulture); }
        public byte ReadByte() { return Convert.ToByte(Next(), CultureInfo.InvariantCulture); }
        public int ReadInt32() { return Convert.ToInt32(Next(), CultureInfo.InvariantCulture); }
        public double ReadDouble() { return Convert.ToDouble(Next(), CultureInfo.InvariantCulture); }
        public string ReadString() { return Convert.ToString(Next(), CultureInfo.InvariantCulture); }

        /// <summary>Reads an enum value written by WriteEnum.</summary>
        public T ReadEnum<T>() where T : struct
        {
            return (T)Enum.ToObject(typeof(T), ReadInt32());
        }

        /// <summary>Reads count bytes: a byte array written in one piece, or count single bytes.</summary>
        public byte[] ReadBytes(int count)
        {
            if (_position < _items.Count && _items[_position] is byte[] bytes)
            {
                _position++;
                return bytes;
            }
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = ReadByte();
            }
            return result;
        }

        /// <summary>Reads the next child object.</summary>
        public SerialHierarchicalObjectElement ReadObjectElement(string label = null)
        {
            if (!(Next() is SerialHierarchicalObjectElement child))
            {
                throw new InvalidDataException("Expected an object" + (label == null ? "" : " '" + label + "'") + " in '" + Label + "'.");
            }
            child.Document = Document;
            Document?.Enter(this, child);
            return child;
        }

        #endregion

        #region Binary form

        private enum Tag : byte
        {
            Bool, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64, Single, Double, Char, String, Bytes, Object
        }

        internal void WriteTo(BinaryWriter w)
        {
            w.Write(Label ?? "");
            w.Write(_items.Count);
            foreach (object item in _items)
            {
                switch (item)
                {
                    case bool v: w.Write((byte)Tag.Bool); w.Write(v); break;
                    case byte v: w.Write((byte)Tag.Byte); w.Write(v); break;
                    case short v: w.Write((byte)Tag.Int16); w.Write(v); break;
                    case ushort v: w.Write((byte)Tag.UInt16); w.Write(v); break;
                    case int v: w.Write((byte)Tag.Int32); w.Write(v); break;
                    case uint v: w.Write((byte)Tag.UInt32); w.Write(v); break;
                    case long v: w.Write((byte)Tag.Int64); w.Write(v); break;
                    case ulong v: w.Write((byte)Tag.UInt64); w.Write(v); break;
                    case float v: w.Write((byte)Tag.Single); w.Write(v); break;
                    case double v: w.Write((byte)Tag.Double); w.Write(v); break;
                    case char v: w.Write((byte)Tag.Char); w.Write(v); break;
                    case string v: w.Write((byte)Tag.String); w.Write(v); break;
                    case byte[] v: w.Write((byte)Tag.Bytes); w.Write(v.Length); w.Write(v); break;
                    case SerialHierarchicalObjectElement v: w.Write((byte)Tag.Object); v.WriteTo(w); break;
                }
            }
        }

        internal static SerialHierarchicalObjectElement ReadFrom(BinaryReader r)
        {
            SerialHierarchicalObjectElement e = new SerialHierarchicalObjectElement(r.ReadString());
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                switch ((Tag)r.ReadByte())
                {
                    case Tag.Bool: e._items.Add(r.ReadBoolean()); break;
                    case Tag.Byte: e._items.Add(r.ReadByte()); break;
                    case Tag.Int16: e._items.Add(r.ReadInt16()); break;
                    case Tag.UInt16: e._items.Add(r.ReadUInt16()); break;
                    case Tag.Int32: e._items.Add(r.ReadInt32()); break;
                    case Tag.UInt32: e._items.Add(r.ReadUInt32()); break;
                    case Tag.Int64: e._items.Add(r.ReadInt64()); break;
                    case Tag.UInt64: e._items.Add(r.ReadUInt64()); break;
                    case Tag.Single: e._items.Add(r.ReadSingle()); break;
                    case Tag.Double: e._items.Add(r.ReadDouble()); break;
                    case Tag.Char: e._items.Add(r.ReadChar()); break;
                    case Tag.String: e._items.Add(r.ReadString()); break;
                    case Tag.Bytes: e._items.Add(r.ReadBytes(r.ReadInt32())); break;
                    case Tag.Object: e._items.Add(ReadFrom(r)); break;
                    default: throw new InvalidDataException("Unknown value tag.");
                }
            }
            return e;
        }

        #endregion
    }

    /// <summary>
    /// A binary document: a metadata table (version labels ...) and one root object. Saving collects
    /// everything in memory and writes it at endSave, so metadata may be added after beginSave.
    /// </summary>
    public partial class SerialHierarchicalDocumentWithMetadata
    {
        private const string Signature = "SerialHierarchicalDocument/1";

        private Stream _stream;
        private bool _ownsStream;
        private SerialHierarchicalObjectElement _root;
        private readonly List<SerialHierarchicalObjectElement> _open = new List<SerialHierarchicalObjectElement>();

        private bool _loading;

        /// <summary>
        /// The innermost open object (values of the document-level helpers go there): when saving, the child begun
        /// last and not ended; when loading, the child read last that still has values to read.
        /// </summary>
        public SerialHierarchicalObjectElement CurrentObject
        {
            get
            {
                for (int i = _open.Count - 1; i > 0; i--)
                {
                    if (!_loading || !_open[i].getIsEndOfObject())
                    {
                        return _open[i];
                    }
                }
                return _open.Count > 0 ? _open[0] : null;
            }
        }

        /// <summary>Closes the objects opened inside parent, then opens child.</summary>
        internal void Enter(SerialHierarchicalObjectElement parent, SerialHierarchicalObjectElement child)
        {
            Leave(parent);
            _open.Add(child);
        }

        /// <summary>Closes the objects opened inside parent.</summary>
        internal void Leave(SerialHierarchicalObjectElement parent)
        {
            int index = _open.LastIndexOf(parent);
            if (index >= 0)
            {
                _open.RemoveRange(index + 1, _open.Count - index - 1);
            }
        }

        private SerialHierarchicalObjectElement Open(SerialHierarchicalObjectElement root)
        {
            _root = root;
            _root.Document = this;
            _open.Clear();
            _open.Add(_root);
            return _root;
        }

        public Dictionary<string, string> Metadata { get; } = new Dictionary<string, string>();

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

        #region Saving

        /// <summary>Starts writing to a stream the caller keeps open; returns the root object.</summary>
        public SerialHierarchicalObjectElement beginSave(Stream stream, string rootLabel, ref string log)
        {
            _stream = stream;
            _ownsStream = false;
            _loading = false;
            return Open(new SerialHierarchicalObjectElement(rootLabel));
        }

        /// <summary>Starts writing to a file; returns the root object.</summary>
        public SerialHierarchicalObjectElement beginSaveToFile(string path, string rootLabel, out string log,
            FileMode mode = FileMode.Create, FileAccess access = FileAccess.Write, FileShare share = FileShare.None)
        {
            log = "";
            _stream = new FileStream(path, mode, access, share);
            _ownsStream = true;
            _loading = false;
            return Open(new SerialHierarchicalObjectElement(rootLabel));
        }

        /// <summary>Writes the metadata and the root object; a file opened by beginSaveToFile is closed.</summary>
        public void endSave(bool write = true)
        {
            if (_stream == null)
            {
                return;
            }
            if (write)
            {
                using (BinaryWriter w = new BinaryWriter(_stream, Encoding.UTF8, true))
                {
                    w.Write(Signature);
                    w.Write(Metadata.Count);
                    foreach (KeyValuePair<string, string> kv in Metadata)
                    {
                        w.Write(kv.Key);
                        w.Write(kv.Value ?? "");
                    }
                    _root.WriteTo(w);
                }
                _stream.Flush();
            }
            if (_ownsStream)
            {
                _stream.Dispose();
            }
            _stream = null;
        }

        #endregion

        #region Loading

        /// <summary>Reads a document from a stream; returns its root object, or null when the stream holds no such document or another root.</summary>
        public SerialHierarchicalObjectElement beginLoad(Stream stream, string rootLabel, out string log)
        {
            log = "";
            try
            {
                using (BinaryReader r = new BinaryReader(stream, Encoding.UTF8, true))
                {
                    if (r.ReadString() != Signature)
                    {
                        log = "Not a hierarchical document.";
                        return null;
                    }
                    Metadata.Clear();
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        string key = r.ReadString();
                        Metadata[key] = r.ReadString();
                    }
                    Open(SerialHierarchicalObjectElement.ReadFrom(r));
                    _loading = true;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is FormatException)
            {
                log = ex.Message;
                return null;
            }
            if (rootLabel != null && _root.Label != rootLabel)
            {
                log = "Unexpected root '" + _root.Label + "'.";
                return null;
            }
            return _root;
        }

        /// <summary>Reads a document from a file; returns its root object, or null when the file holds no such document.</summary>
        public SerialHierarchicalObjectElement beginLoad(string path, string rootLabel, ref string log,
            FileMode mode = FileMode.Open, FileAccess access = FileAccess.Read, FileShare share = FileShare.Read)
        {
            using (FileStream stream = new FileStream(path, mode, access, share))
            {
                SerialHierarchicalObjectElement root = beginLoad(stream, rootLabel, out string readLog);
                log += readLog;
                return root;
            }
        }

        /// <summary>Ends reading.</summary>
        public void endLoad(bool closeStream = true)
        {
        }

        #endregion
    }

    /// <summary>Document-level helpers that write and read values at the innermost open object.</summary>
    public static partial class SerialHierarchicalDocumentWithMetadataExtension
    {
        /// <summary>Writes a point as three doubles into the innermost open object.</summary>
        public static void pointToBinary(this SerialHierarchicalDocumentWithMetadata doc, devDept.Geometry.Point3D pt)
        {
            SerialHierarchicalObjectElement current = doc.CurrentObject;
            current.Write(pt.X);
            current.Write(pt.Y);
            current.Write(pt.Z);
        }

        /// <summary>Reads a point written by pointToBinary from the innermost open object.</summary>
        public static devDept.Geometry.Point3D pointFromBinary(this SerialHierarchicalDocumentWithMetadata doc)
        {
            SerialHierarchicalObjectElement current = doc.CurrentObject;
            double x = current.ReadDouble();
            double y = current.ReadDouble();
            double z = current.ReadDouble();
            return new devDept.Geometry.Point3D(x, y, z);
        }
    }

    /// <summary>Point helpers for plain binary readers (older files).</summary>
    public static partial class BinaryReaderExtension
    {
        /// <summary>Reads a point stored as three doubles.</summary>
        public static devDept.Geometry.Point3D pointFromBinary(this BinaryReader reader)
        {
            double x = reader.ReadDouble();
            double y = reader.ReadDouble();
            double z = reader.ReadDouble();
            return new devDept.Geometry.Point3D(x, y, z);
        }
    }
}
