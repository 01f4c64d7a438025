/*
 * Declares the global settings object: a nullable row buffer size, time pad and max input gap, an
 * output interval in seconds, two passthrough flags, and the timestamp and comment column names.
 */
using System;
using GenericFilter.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mono.Options;

namespace GenericFilter.Interfaces
{
    public interface IGlobalParams
    {
        Nullable<int> RowBufferSize { get; set; }
        double OutputIntervalSeconds { get; set; }
        Nullable<double> TimePad { get; set; }
        bool ParamSectionPassthrough { get; set; }
        bool InitForPassthrough { get; set; }
        Nullable<double> MaxInputGap { get; set; }
        string TimeStampColName { get; set; }
        string CommentColName { get; set; }
    }
}
