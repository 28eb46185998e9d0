// Stand-in for the framework's project archive (namespace RFC.IO): a file of named entries kept as a zip.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace RFC.IO
{
    /// <summary>
    /// A project archive: named entries stored in a zip that follows an 8-byte marker, so an
    /// archive is told apart from a plain zip file. The archive is worked on in memory and written
    /// back to its file on Dispose when anything changed.
    /// </summary>
    public partial class Archiver : IDisposable
    {
        private static readonly byte[] Marker = Encoding.ASCII.GetBytes("RFCARCH1");

        private readonly string _path;
        private readonly MemoryStream _buffer;
        private ZipArchive _zip;
        private bool _modified;

        private Archiver(string path, byte[] zipBytes)
        {
            _path = path;
            _buffer = new MemoryStream();
            if (zipBytes != null)
            {
                _buffer.Write(zipBytes, 0, zipBytes.Length);
                _buffer.Position = 0;
            }
            _zip = new ZipArchive(_buffer, ZipArchiveMode.Update, true);
            database = new ArchiveDatabase(this);
        }

        /// <summary>Named geometry records kept inside the archive.</summary>
        public ArchiveDatabase database { get; private set; }

        /// <summary>True when the file exists and starts with the archive marker.</summary>
        public static bool is_valid_archive(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            byte[] head = new byte[Marker.Length];
            using (FileStream fs = File.OpenRead(path))
            {
                if (fs.Read(head, 0, head.Length) < head.Length)
                {
                    return false;
                }
            }
            return head.SequenceEqual(Marker);
        }

        /// <summary>
        /// Opens the archive at path. A missing file, or one that is not an archive, gives an empty
        /// archive that is written to path on Dispose once something is stored in it. A read-only
        /// archive never writes back.
        /// </summary>
        public static Archiver open_at(string path, bool read_only)
        {
            byte[] zipBytes = null;
            if (is_valid_archive(path))
            {
                byte[] all = File.ReadAllBytes(path);
                zipBytes = new byte[all.Length - Marker.Length];
                Array.Copy(all, Marker.Length, zipBytes, 0, zipBytes.Length);
            }
            Archiver archiver = new Archiver(path, zipBytes);
            archiver._readOnly = read_only;
            return archiver;
        }

        private bool _readOnly;

        /// <summary>
        /// Runs transaction on the archive at path. The previous file is copied aside first and put
        /// back if the transaction fails.
        /// </summary>
        public static void save_transaction_with_backup(string path, Action<Archiver> transaction)
        {
            string backup = null;
            if (File.Exists(path))
            {
                try
                {
                    backup = path + ".backup";
                    File.Copy(path, backup, true);
                }
                catch (Exception e)
                {
                    throw new ArchiverBackupException(e.Message, e);
                }
            }
            try
            {
                using (Archiver archiver = open_at(path, false))
                {
                    transaction(archiver);
                }
            }
            catch (Exception e)
            {
                try
                {
                    if (backup != null)
                    {
                        File.Copy(backup, path, true);
                    }
                    else if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch (Exception)
                {
                }
                throw new ArchiverWriteException(e.Message, e);
            }
            finally
            {
                if (backup != null && File.Exists(backup))
                {
                    File.Delete(backup);
                }
            }
        }

        /// <summary>True when an entry with this name exists.</summary>
        public bool file_exists(string key)
        {
            return _zip.GetEntry(key) != null;
        }

        /// <summary>A readable copy of the entry's content, positioned at its start.</summary>
        public Stream deserialize(string key)
        {
            ZipArchiveEntry entry = _zip.GetEntry(key);
            if (entry == null)
            {
                throw new FileNotFoundException("No entry \"" + key + "\" in archive " + _path);
            }
            MemoryStream copy = new MemoryStream();
            using (Stream s = entry.Open())
            {
                s.CopyTo(copy);
            }
            copy.Position = 0;
            return copy;
        }

        /// <summary>A stream that replaces the entry's content; dispose it to finish the entry.</summary>
        public Stream serialize_overwrite(string key)
        {
            remove_entry(key);
            _modified = true;
            return _zip.CreateEntry(key, CompressionLevel.Optimal).Open();
        }

        /// <summary>Stores a copy of the file under the entry name, replacing any earlier entry.</summary>
        public void create_file_from_file(string key, string filePath)
        {
            using (FileStream source = File.OpenRead(filePath))
            using (Stream target = serialize_overwrite(key))
            {
                source.CopyTo(target);
            }
        }

        /// <summary>Writes the entry's content to a file, replacing the file.</summary>
        public void extract_file(string key, string filePath)
        {
            using (Stream source = deserialize(key))
            using (FileStream target = File.Create(filePath))
            {
                source.CopyTo(target);
            }
        }

        /// <summary>
        /// The entry names. Assigning a set removes every entry whose name is not in it, so
        /// "files -= names" deletes those entries.
        /// </summary>
        public ArchiveFiles files
        {
            get
            {
                return new ArchiveFiles(_zip.Entries.Select(e => e.FullName));
            }
            set
            {
                HashSet<string> keep = new HashSet<string>(value);
                foreach (string name in _zip.Entries.Select(e => e.FullName).ToList())
                {
                    if (!keep.Contains(name))
                    {
                        remove_entry(name);
                    }
                }
            }
        }

        internal void remove_entry(string key)
        {
            ZipArchiveEntry entry = _zip.GetEntry(key);
            while (entry != null)
            {
                entry.Delete();
                _modified = true;
                entry = _zip.GetEntry(key);
            }
        }

        internal IEnumerable<string> entry_names()
        {
            return _zip.Entries.Select(e => e.FullName).ToList();
        }

        /// <summary>Writes the archive back to its file when it changed.</summary>
        public void Dispose()
        {
            if (_zip == null)
            {
                return;
            }
            _zip.Dispose();
            _zip = null;
            if (_modified && !_readOnly)
            {
                using (FileStream fs = File.Create(_path))
                {
                    fs.Write(Marker, 0, Marker.Length);
                    _buffer.Position = 0;
                    _buffer.CopyTo(fs);
                }
            }
            _buffer.Dispose();
        }
    }

    /// <summary>A set of archive entry names; subtracting names gives the set without them.</summary>
    public class ArchiveFiles : IEnumerable<string>
    {
        private readonly List<string> _names;

        public ArchiveFiles(IEnumerable<string> names)
        {
            _names = names.ToList();
        }

        public static ArchiveFiles operator -(ArchiveFiles files, IEnumerable<string> names)
        {
            HashSet<string> removed = new HashSet<string>(names);
            return new ArchiveFiles(files._names.Where(n => !removed.Contains(n)));
        }

        public IEnumerator<string> GetEnumerator()
        {
            return _names.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Keyed records (serialized geometries) stored as entries under "database/" in the archive.</summary>
    public class ArchiveDatabase
    {
        private const string Prefix = "database/";
        private readonly Archiver _archiver;

        internal ArchiveDatabase(Archiver archiver)
        {
            _archiver = archiver;
        }

        public bool contains(string key)
        {
            return _archiver.file_exists(Prefix + key);
        }

        public Stream serialize_overwrite(string key)
        {
            return _archiver.serialize_overwrite(Prefix + key);
        }

        public Stream deserialize(string key)
        {
            return _archiver.deserialize(Prefix + key);
        }

        /// <summary>Removes every record.</summary>
        public void clear()
        {
            foreach (string name in _archiver.entry_names().Where(n => n.StartsWith(Prefix)))
            {
                _archiver.remove_entry(name);
            }
        }
    }

    /// <summary>Thrown when the copy of the file made before saving cannot be written.</summary>
    public class ArchiverBackupException : Exception
    {
        public ArchiverBackupException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>Thrown when writing the archive fails; the previous file has been put back.</summary>
    public class ArchiverWriteException : Exception
    {
        public ArchiverWriteException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>Thrown when a document cannot be saved.</summary>
    public class SaveException : Exception
    {
        public SaveException(string message) : base(message)
        {
        }
    }

    /// <summary>File checks used before saving.</summary>
    public static class FileExtension
    {
        public static bool exists_and_is_readonly(string path)
        {
            return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        }
    }

    /// <summary>
    /// Saving and loading of display textures. The model keeps no textures, so there is nothing
    /// to write or read.
    /// </summary>
    public static class TexturesSaveLoad
    {
        public static void SaveTextures(Archiver archive, Project project)
        {
        }

        public static void LoadTextures(Archiver archive, Project project)
        {
        }

        public static void SaveNodeTexutreMappingModels(Archiver archive, Project project)
        {
        }

        public static void LoadNodeTextureMaqppingModels(Archiver archive, Project project)
        {
        }

        public static void SaveNodeAppliedTextures(Archiver archive, Project project)
        {
        }

        public static void LoadNodeAppliedTextures(Archiver archive, Project project)
        {
        }
    }
}
