/*
 * Part of the plain Android stand-in (see README): Java's ZipInputStream, handed on to
 * System.IO.Compression. NextEntry steps through the archive's entries in order; Read reads the
 * current entry and returns -1 at its end, as Java does. Disposing closes the archive and its stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Java.Util.Zip
{
    public class ZipInputStream : Java.Lang.Object
    {
        private readonly ZipArchive _archive;
        private readonly IEnumerator<ZipArchiveEntry> _entries;
        private Stream _current;

        public ZipInputStream(Stream input)
        {
            _archive = new ZipArchive(input, ZipArchiveMode.Read, false);
            _entries = _archive.Entries.GetEnumerator();
        }

        public ZipEntry NextEntry
        {
            get
            {
                _current?.Dispose();
                _current = null;
                if (!_entries.MoveNext())
                {
                    return null;
                }
                var entry = new ZipEntry(_entries.Current.FullName);
                if (!entry.IsDirectory)
                {
                    _current = _entries.Current.Open();
                }
                return entry;
            }
        }

        public int Read(byte[] buffer, int offset, int length)
        {
            if (_current == null)
            {
                return -1;
            }
            var count = _current.Read(buffer, offset, length);
            return count > 0 || length == 0 ? count : -1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _current?.Dispose();
                _entries.Dispose();
                _archive.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsDirectory => Name.EndsWith("/", StringComparison.Ordinal);
    }
}
