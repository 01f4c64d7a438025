/*
 * A register over one data row: set from a raw line, then read back as data, header and comment
 * text.
 */
using MELSADEX.Interfaces;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace MELSADEX
{
    public interface IRowRegister : IRegister
    {
        void InitRegister(List<string> fileHeader, string header, JArray jsonCfg, bool initForPassthrough);
        void SetData(string dataLine);
        string GetData();
        string GetHeader();
        string GetComment();
    }
}
