/*
 * Declares a disposable table interpolation with two evaluations at a given x value, each
 * returning a double.
 */
using System;

namespace MELSADEX
{
    interface ITableInterpolation : IDisposable
    {
        double _YofX(double xVal);
        double _DYdXofX(double xVal);
    }
}
