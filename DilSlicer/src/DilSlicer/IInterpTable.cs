/*
 * Declares a table of x-y points with bounds, indexed access, lookup by x, cropping and deletion.
 * YofX and dYdXofX return nullable doubles, so callers must handle a null result.
 */
namespace DilSlicer
{
    public interface IInterpTable
    {
        double XMin { get; }
        double XMax { get; }
        double YMin { get; }
        double YMax { get; }
        int Count { get; }
        double X(int i);
        double Y(int i);
        int IndexOf(double xVal);
        void Add(object x, object y);
        double? YofX(double x);
        double? dYdXofX(double x);
        bool XinRange(double x);
        void Delete(int i);
        void Crop(double min, double max);
        void CropLeft(double min);
        void RefreshTable();
    }
}
