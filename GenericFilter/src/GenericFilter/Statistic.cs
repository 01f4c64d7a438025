using System;
using Mono.Options;
using BRIRIREX.Logger;
using BRIRIREX.Logger.Interfaces;
using GenericFilter.Interfaces;

namespace GenericFilter
{
    /// <summary>
    /// Mathematical functions used to compute the aggregated data values.
    /// </summary>
    public enum Statistic
    {
        /// <summary>
        /// Aggregations applied to input values over a configured time window.
        /// </summary>
        Min,
        Max,
        Mean,
        Count,
        Sum,
        Range
    }    
}
