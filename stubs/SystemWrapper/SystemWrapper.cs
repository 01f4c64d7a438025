// Stand-in for the SystemWrapper library (thin interface wrappers over System.IO and DateTime that
// the server takes through its container so they can be replaced). Only the members the server
// calls; each one passes straight through to System.IO / System.DateTime.
using System;
using System.IO;

namespace SystemWrapper
{
    public interface IDateTimeWrap
    {
        DateTime DateTimeInstance { get; }
        IDateTimeWrap Now { get; }
        IDateTimeWrap ParseExact(string s, string format, IFormatProvider provider);
    }

    public class DateTimeWrap : IDateTimeWrap, IComparable<DateTimeWrap>
    {
        public DateTimeWrap() : this(DateTime.MinValue) { }
        public DateTimeWrap(DateTime dateTime) { DateTimeInstance = dateTime; }

        public DateTime DateTimeInstance { get; private set; }
        public IDateTimeWrap Now { get { return new DateTimeWrap(DateTime.Now); } }

        public IDateTimeWrap ParseExact(string s, string format, IFormatProvider provider)
        {
            return new DateTimeWrap(DateTime.ParseExact(s, format, provider));
        }

        public int CompareTo(DateTimeWrap other) { return DateTimeInstance.CompareTo(other.DateTimeInstance); }
        public string ToString(string format, IFormatProvider provider) { return DateTimeInstance.ToString(format, provider); }
    }
}

namespace SystemWrapper.IO
{
    public interface IStreamReaderWrap { StreamReader StreamReaderInstance { get; } }
    public interface IStreamWriterWrap { StreamWriter StreamWriterInstance { get; } }

    public class StreamReaderWrap : IStreamReaderWrap
    {
        public StreamReaderWrap(StreamReader reader) { StreamReaderInstance = reader; }
        public StreamReader StreamReaderInstance { get; private set; }
    }

    public class StreamWriterWrap : IStreamWriterWrap
    {
        public StreamWriterWrap(StreamWriter writer) { StreamWriterInstance = writer; }
        public StreamWriter StreamWriterInstance { get; private set; }
    }

    public interface IFileWrap
    {
        bool Exists(string path);
        void Delete(string path);
        void Copy(string sourceFileName, string destFileName);
        void Move(string sourceFileName, string destFileName);
        IStreamReaderWrap OpenText(string path);
        IStreamWriterWrap CreateText(string path);
        IStreamWriterWrap AppendText(string path);
    }

    public class FileWrap : IFileWrap
    {
        public bool Exists(string path) { return File.Exists(path); }
        public void Delete(string path) { File.Delete(path); }
        public void Copy(string sourceFileName, string destFileName) { File.Copy(sourceFileName, destFileName); }
        public void Move(string sourceFileName, string destFileName) { File.Move(sourceFileName, destFileName); }
        public IStreamReaderWrap OpenText(string path) { return new StreamReaderWrap(File.OpenText(path)); }
        public IStreamWriterWrap CreateText(string path) { return new StreamWriterWrap(File.CreateText(path)); }
        public IStreamWriterWrap AppendText(string path) { return new StreamWriterWrap(File.AppendText(path)); }
    }

    public interface IDirectoryWrap
    {
        bool Exists(string path);
        string[] GetFiles(string path);
        string[] GetFiles(string path, string searchPattern);
        string[] GetDirectories(string path);
        DirectoryInfo GetParent(string path);
        DirectoryInfo CreateDirectory(string path);
        SystemWrapper.IDateTimeWrap GetLastWriteTime(string path);
    }

    public class DirectoryWrap : IDirectoryWrap
    {
        public bool Exists(string path) { return Directory.Exists(path); }
        public string[] GetFiles(string path) { return Directory.GetFiles(path); }
        public string[] GetFiles(string path, string searchPattern) { return Directory.GetFiles(path, searchPattern); }
        public string[] GetDirectories(string path) { return Directory.GetDirectories(path); }
        public DirectoryInfo GetParent(string path) { return Directory.GetParent(path); }
        public DirectoryInfo CreateDirectory(string path) { return Directory.CreateDirectory(path); }
        public SystemWrapper.IDateTimeWrap GetLastWriteTime(string path) { return new SystemWrapper.DateTimeWrap(Directory.GetLastWriteTime(path)); }
    }
}
