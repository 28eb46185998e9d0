// Stand-in for the framework's indented text writer (namespace RFC) used for the engine input files.

using System;
using System.IO;

namespace RFC
{
    /// <summary>
    /// Writes text lines with a running indent. Sections are written as "name:" followed by an
    /// indented block.
    /// </summary>
    public partial class SimpleFileWriter
    {
        private const string OneIndent = "  ";
        private readonly TextWriter _writer;
        private string _indent = "";
        private bool _atLineStart = true;

        public SimpleFileWriter(TextWriter writer)
        {
            _writer = writer;
        }

        /// <summary>Writes text as is; the indent is put in front when the text starts a line.</summary>
        public void Write(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (_atLineStart)
            {
                _writer.Write(_indent);
            }
            _writer.Write(text);
            _atLineStart = text.EndsWith("\n");
        }

        /// <summary>Writes the text and ends the line.</summary>
        public void WriteLine(string text)
        {
            if (_atLineStart && !string.IsNullOrEmpty(text))
            {
                _writer.Write(_indent);
            }
            _writer.Write(text);
            _writer.Write("\n");
            _atLineStart = true;
        }

        /// <summary>Writes "name: value" on its own line.</summary>
        public void Item(string name, object value)
        {
            WriteLine(name + ": " + Convert.ToString(value));
        }

        /// <summary>Writes "name:" and indents what follows until EndSection.</summary>
        public void StartSection(string name)
        {
            WriteLine(name + ":");
            AddOneIndent();
        }

        public void EndSection()
        {
            RemoveOneIndent();
        }

        public void AddOneIndent()
        {
            _indent += OneIndent;
        }

        public void RemoveOneIndent()
        {
            if (_indent.Length >= OneIndent.Length)
            {
                _indent = _indent.Substring(OneIndent.Length);
            }
        }
    }
}
