/*
 * Declares the configuration a FilterWidget is built from: global parameters plus a list of
 * outputs.
 */
using System.Collections.Generic;
using GenericFilter.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenericFilter.Interfaces
{
    public interface IConfiguration
    {
         GlobalParams Params { get; set; }
         List<Output> Outputs { get; set; }
    }
}
