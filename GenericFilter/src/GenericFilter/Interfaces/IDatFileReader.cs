/*
 * Declares IDatFileReader, which reads a file, hands out data lines one at a time while HasData is
 * true, and reports the headers and the time and comment column indexes; IFileReader yields a
 * queue of lines.
 */
using System.Collections.Generic;
using GenericFilter.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenericFilter.Interfaces
{
    public interface IDatFileReader
    {
        void ReadFile();
        bool HasData();
        string GetNextDataLine();
        List<string> GetDataColumnHeaderList();
        List<string> GetFileHeader();
        int GetTimeColumnIndexFromHeaderMetaData();
        int GetCommentColumnIndexFromHeaderMetaData();
     }

    public interface IFileReader
    {
		Queue<string> GetDataList();
    }
}
