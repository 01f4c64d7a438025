/*
 * Fits a B-spline through sampled points with a native spline library loaded at run time and
 * evaluates it at a given x. The constructor copies the points, sorts them by x, loads the
 * library, binds its setup, evaluate and release functions, and registers the y samples under a
 * returned id. The indexer maps an x onto the range between the first and last sorted x and asks
 * the library for the point there. Dispose releases the id and unloads the library.
 */
using System;

namespace DilatometerOptionController.Interpolation
{
    internal class BSpline : IDisposable
    {
        /// <summary>
        /// Static, so calls into the native library are serialized across all instances in the
        /// process.
        /// </summary>
        private static object sync = new object();
        private readonly double[] x;
        private readonly double[] y;

        #region Dll Declarations

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate bool SplineSetup(int dimension, int numSamples, double[] data, int degree, int numControl, 
            ref uint id);

        private SplineSetup fnSplineSetup;

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate bool GetPosition(uint id, double t, double[] position);

        private GetPosition fnGetPosition;

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
        private delegate void ReleaseSpline(uint id);

        private ReleaseSpline fnReleaseSpline;

        private uint id;
        private IntPtr pDll;

        #endregion Dll Declarations

        public void Dispose()
        {
            lock (sync)
            {
                // The spline id is released under the lock, and the library is unloaded after it.
                fnReleaseSpline(id);
            }
            NativeMethods.FreeLibrary(pDll);
        }

        public BSpline(double[] _x, double[] _y, int intervals)
        {
            // Requires equal lengths and at least as many samples as intervals, which is the count
            // passed to setup.
            if (_x.Length != _y.Length) throw new ArgumentException("data count mismatch");
            if (_x.Length < intervals) throw new ArgumentException("spline interval length exceeds data count.");

            // Copies are made so that the sort reorders only this object's arrays and never the
            // caller's.
            x = new double[_x.Length];
            for (int i = 0; i < _x.Length; i++)
                x[i] = _x[i];
            y = new double[_y.Length];
            for (int i = 0; i < _y.Length; i++)
                y[i] = _y[i];

            // Sort the x and y array in match by x
            Array.Sort(x, y);

            IntPtr fp;
            lock (sync)
            {
                // Each instance loads the library once; because LoadLibrary counts loads, each
                // instance's FreeLibrary in Dispose undoes only its own load.
                pDll = NativeMethods.LoadLibrary("SplineFit.dll");
                if (pDll == IntPtr.Zero) throw new DllNotFoundException();

                fp = NativeMethods.GetProcAddress(pDll, "fnSetup");
                if (fp == IntPtr.Zero) throw new MissingMethodException();
                fnSplineSetup = (SplineSetup)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(
                            fp, typeof(SplineSetup));

                fp = NativeMethods.GetProcAddress(pDll, "fnGetPosition");
                if (fp == IntPtr.Zero) throw new MissingMethodException();
                fnGetPosition = (GetPosition)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(
                    fp, typeof(GetPosition));

                fp = NativeMethods.GetProcAddress(pDll, "fnReleaseSpline");
                if (fp == IntPtr.Zero) throw new MissingMethodException();
                fnReleaseSpline = (ReleaseSpline)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(
                    fp, typeof(ReleaseSpline));

                // Only the y samples reach the library, as one-dimensional degree-2 data with the
                // given number of intervals. x is used solely by GetYfromX to place a query, and a
                // false result throws ExternalException.
                if (!fnSplineSetup(1, y.Length, y, 2, intervals, ref id))
                    throw new System.Runtime.InteropServices.ExternalException();
            }
        }

        public double this[double xPos]
        {
            get { return GetYfromX(xPos); }
        }

        private double GetYfromX(double _x)
        {
            // The query becomes a parameter t = (x - first x) / span. Example: sorted x running
            // from 10 to 30 and a query of 15 give dx 5, span 20 and t 0.25. Queries outside the
            // range give t below 0 or above 1 and are passed on unchanged.
            double xrange = Math.Abs(x[x.Length - 1] - x[0]);
            double dx = _x - x[0]; // From start
            // The library fills this five-element buffer and only the first element is returned.
            // Seeding it with NaN makes the result NaN if the library leaves it unwritten.
            double[] pos = new double[5];
            pos[0] = double.NaN;
            lock (sync)
            {
                fnGetPosition(id, dx / xrange, pos);
            }

            return pos[0];
        }
    }
}
