// Stand-in for the framework's persistence helpers (namespace RFC): zip checks, extraction by extension, CRC and temp files.

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace RFC
{
    /// <summary>Static helpers for project files.</summary>
    public static partial class RFCPersistence
    {
        private static readonly uint[] CrcTable = BuildCrcTable();

        /// <summary>True when the file starts with the local-file-header signature of a zip file.</summary>
        public static bool has_zip_signature(string path)
        {
            if (path == null || !File.Exists(path))
            {
                return false;
            }
            byte[] head = new byte[4];
            using (FileStream fs = File.OpenRead(path))
            {
                if (fs.Read(head, 0, 4) < 4)
                {
                    return false;
                }
            }
            return head[0] == 0x50 && head[1] == 0x4B && head[2] == 0x03 && head[3] == 0x04;
        }

        /// <summary>
        /// Extracts the first entry of the zip file whose name ends with "." + extension to a new
        /// temporary file and returns its path; null (with a message in log) when there is none.
        /// </summary>
        public static string unzip_by_extension(string zipPath, string extension, ref string log)
        {
            try
            {
                using (ZipArchive zip = new ZipArchive(File.OpenRead(zipPath), ZipArchiveMode.Read))
                {
                    string suffix = "." + extension.TrimStart('.');
                    ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => e.FullName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                    {
                        log = "No entry with extension " + extension + " in " + zipPath;
                        return null;
                    }
                    string target = Path.Combine(TemporaryPersistence.getTemporaryDirectory(), Guid.NewGuid().ToString("N") + suffix);
                    using (Stream source = entry.Open())
                    using (FileStream destination = File.Create(target))
                    {
                        source.CopyTo(destination);
                    }
                    return target;
                }
            }
            catch (Exception e)
            {
                log = e.Message;
                return null;
            }
        }

        /// <summary>CRC-32 (IEEE 802.3) of the whole file.</summary>
        public static uint GetCRCFromFile(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                return GetCRC(fs);
            }
        }

        private static uint GetCRC(Stream stream)
        {
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[65536];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < read; i++)
                {
                    crc = CrcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
                }
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }

    /// <summary>Temporary files and folders of the running program.</summary>
    public partial class TemporaryPersistence
    {
        private static string _directory;
        private string _instanceDirectory;

        /// <summary>The program's temporary folder (created on first use).</summary>
        public static string getTemporaryDirectory()
        {
            if (_directory == null || !Directory.Exists(_directory))
            {
                _directory = Path.Combine(Path.GetTempPath(), "RFCTemp_" + System.Diagnostics.Process.GetCurrentProcess().Id);
                Directory.CreateDirectory(_directory);
            }
            return _directory;
        }

        /// <summary>
        /// A new file path in the temporary folder. An empty name gives a unique name; the extension
        /// may be given with or without its dot.
        /// </summary>
        public static string get_temp_file(string name, string extension)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = Guid.NewGuid().ToString("N");
            }
            return Path.Combine(getTemporaryDirectory(), name + "." + extension.TrimStart('.'));
        }

        /// <summary>A file path named name.extension in this instance's own temporary folder.</summary>
        public string getTemporaryFile(string name, string extension)
        {
            if (_instanceDirectory == null)
            {
                _instanceDirectory = Path.Combine(getTemporaryDirectory(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_instanceDirectory);
            }
            return Path.Combine(_instanceDirectory, name + "." + extension.TrimStart('.'));
        }
    }
}
