/*
 * Two lookups of a table at a given x; TableInterpolation implements both.
 */
namespace MELSADEX
{
    internal interface ITableInterpolation
    {
        double _YofX(double xVal);

        double _DYdXofX(double xVal);
    }
}
