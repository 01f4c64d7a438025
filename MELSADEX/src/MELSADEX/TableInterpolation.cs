/*
 * Wraps a native table library through P/Invoke. A constructor obtains an integer handle and loads
 * a table file into it. The lookup methods pass that handle and x to the native side and return
 * the y it writes back. A nonzero native return code from a lookup becomes a
 * BadTableResultException. The handle stays valid until Dispose deletes the native table.
 */
using System.Runtime.InteropServices;

namespace MELSADEX
{
    internal class TableInterpolation : ITableInterpolation
    {
        /// <summary>
        /// Handle returned by NewCalTable; every later native call is keyed by it, and a negative
        /// value means creation failed.
        /// </summary>
        private readonly int table_handle;

        [DllImport("TableInterp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NewCalTable();

        [DllImport("TableInterp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DeleteCalTable(int table_handle);

        [DllImport("TableInterp", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int LoadCalTableFromFile(int table_handle, string filename);

        [DllImport("TableInterp", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int LoadFilteredCalTableFromFile(int table_handle, string filename, int c1, int c2);

        [DllImport("TableInterp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int YofX(int table_handle, double xVal, ref double yVal);

        [DllImport("TableInterp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DYdXofX(int table_handle, double xVal, ref double yVal);

        public TableInterpolation(string fileName)
        {
            this.table_handle = NewCalTable();
            if (this.table_handle < 0)
            {
                throw new InvalidTableHandleException("The file " + fileName + ", does not exist.");
            }

            LoadCalTableFromFile(this.table_handle, fileName);
        }

        public TableInterpolation(string fileName, int c1, int c2)
        {
            this.table_handle = NewCalTable();
            if (this.table_handle < 0)
            {
                throw new InvalidTableHandleException("The file " + fileName + ", does not exist.");
            }

            // c1 and c2 are passed unchanged to the native filtered loader.
            LoadFilteredCalTableFromFile(this.table_handle, fileName, c1, c2);
        }

        public double _YofX(double xVal)
        {
            double yVal = 0;
            // The native call writes the result into yVal by reference and returns 0 on success;
            // any other code throws rather than returning the initial 0.
            int retVal = YofX(this.table_handle, xVal, ref yVal);
            if (retVal != 0)
            {
                throw new BadTableResultException("Unable to access table handle " + this.table_handle + ".");
            }

            return yVal;
        }

        public double _DYdXofX(double xVal)
        {

            double yVal = 0;
            // Same contract as _YofX: result by reference, 0 means success.
            int retVal = DYdXofX(this.table_handle, xVal, ref yVal);
            if (retVal != 0)
            {
                throw new BadTableResultException("Unable to access table handle " + this.table_handle + ".");
            }

            return yVal;
        }

        /// <summary>
        /// Frees the native table; the server's ITableInterpolation is disposable.
        /// </summary>
        public void Dispose()
        {
            // Releases the native table held by this handle.
            DeleteCalTable(this.table_handle);
        }
    }
}
