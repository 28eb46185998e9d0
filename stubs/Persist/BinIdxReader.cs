// Stand-in for the framework's reader of the engine's indexed binary result files (namespace RFC).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RFC
{
    /// <summary>
    /// Reads a result written by the engine as two files next to each other:
    /// <list type="bullet">
    /// <item>the index, "name.idxExt": UTF-8 text, one line per section, fields separated by tabs:
    /// section name, subsection name (empty for a top-level section), byte offset of the section's
    /// data in the data file, then any number of tokens, one per field;</item>
    /// <item>the data, "name.dataExt": little-endian binary values (Int32, IEEE double, and strings
    /// as an Int32 byte count followed by that many UTF-8 bytes) read in order from a section's offset. A gzip-compressed data file is uncompressed to a temporary file when
    /// opened.</item>
    /// </list>
    /// </summary>
    public partial class BinIdxReader
    {
        private class Section
        {
            public string Name;
            public string SubName;
            public long Offset;
            public List<string> Tokens;
        }

        private readonly List<Section> _sections = new List<Section>();
        private BinaryReader _data;
        private string _uncompressedFile;
        private readonly List<string> _tempFiles = new List<string>();
        private bool _keepUncompressedTillEnd;

        /// <summary>
        /// Opens "filename.idxExtension" and "filename.dataExtension". Returns false when either file
        /// is missing or cannot be read.
        /// </summary>
        public bool Open(string filename, string idxExtension, string dataExtension)
        {
            Close();
            string idxFile = filename + "." + idxExtension;
            string dataFile = filename + "." + dataExtension;
            if (!File.Exists(idxFile) || !File.Exists(dataFile))
            {
                return false;
            }
            try
            {
                foreach (string line in File.ReadAllLines(idxFile, Encoding.UTF8))
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }
                    string[] fields = line.Split('\t');
                    Section section = new Section();
                    section.Name = fields[0];
                    section.SubName = fields.Length > 1 ? fields[1] : "";
                    section.Offset = fields.Length > 2 ? long.Parse(fields[2], CultureInfo.InvariantCulture) : 0;
                    section.Tokens = new List<string>();
                    for (int i = 3; i < fields.Length; i++)
                    {
                        section.Tokens.Add(fields[i]);
                    }
                    _sections.Add(section);
                }
                _data = new BinaryReader(OpenData(dataFile));
                return true;
            }
            catch (Exception)
            {
                Close();
                return false;
            }
        }

        private Stream OpenData(string dataFile)
        {
            bool gzip;
            using (FileStream probe = File.OpenRead(dataFile))
            {
                gzip = probe.ReadByte() == 0x1F && probe.ReadByte() == 0x8B;
            }
            if (!gzip)
            {
                return File.OpenRead(dataFile);
            }
            if (_uncompressedFile == null || !File.Exists(_uncompressedFile))
            {
                _uncompressedFile = Path.GetTempFileName();
                _tempFiles.Add(_uncompressedFile);
                using (FileStream source = File.OpenRead(dataFile))
                using (GZipStream unzip = new GZipStream(source, CompressionMode.Decompress))
                using (FileStream target = File.Create(_uncompressedFile))
                {
                    unzip.CopyTo(target);
                }
            }
            return File.OpenRead(_uncompressedFile);
        }

        /// <summary>
        /// Keeps an uncompressed copy of the data file until delete_temp_files, so reopening does not
        /// uncompress again.
        /// </summary>
        public void set_keep_uncompressed_till_end()
        {
            _keepUncompressedTillEnd = true;
        }

        /// <summary>Closes the data file; the uncompressed copy is removed unless it is kept.</summary>
        public void Close()
        {
            if (_data != null)
            {
                _data.Dispose();
                _data = null;
            }
            _sections.Clear();
            if (!_keepUncompressedTillEnd)
            {
                delete_temp_files();
            }
        }

        /// <summary>Deletes the temporary files made by this reader.</summary>
        public void delete_temp_files()
        {
            foreach (string file in _tempFiles)
            {
                try
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception)
                {
                }
            }
            _tempFiles.Clear();
            _uncompressedFile = null;
        }

        /// <summary>The names of the top-level sections, in index order.</summary>
        public bool GetSections(out List<string> sections)
        {
            sections = new List<string>();
            foreach (Section s in _sections)
            {
                if (s.SubName.Length == 0)
                {
                    sections.Add(s.Name);
                }
            }
            return sections.Count > 0;
        }

        public bool HasSection(string name)
        {
            return Find(name, "") != null;
        }

        /// <summary>The tokens listed in the index for the section; false when there is no such section.</summary>
        public bool GetSectionTokens(string name, out List<string> tokens)
        {
            Section s = Find(name, "");
            tokens = s == null ? new List<string>() : new List<string>(s.Tokens);
            return s != null;
        }

        /// <summary>Moves the data position to the start of the section.</summary>
        public bool SeekToSection(string name)
        {
            return Seek(Find(name, ""));
        }

        /// <summary>Moves the data position to the start of a subsection of the section.</summary>
        public bool SeekToSubSection(string name, string subName)
        {
            return Seek(Find(name, subName));
        }

        private Section Find(string name, string subName)
        {
            foreach (Section s in _sections)
            {
                if (s.Name == name && s.SubName == subName)
                {
                    return s;
                }
            }
            return null;
        }

        private bool Seek(Section s)
        {
            if (s == null || _data == null)
            {
                return false;
            }
            _data.BaseStream.Position = s.Offset;
            return true;
        }

        public void Read(out double value)
        {
            value = _data.ReadDouble();
        }

        public void Read(out int value)
        {
            value = _data.ReadInt32();
        }

        public void Read(out string value)
        {
            int count = _data.ReadInt32();
            value = Encoding.UTF8.GetString(_data.ReadBytes(count));
        }
    }
}
