/*
 * Wraps native table functions imported through P/Invoke from the TableInterp library. The
 * constructor asks the library for a table handle and loads a file into it, releasing the handle
 * and throwing if loading fails. _YofX and _DYdXofX then pass an x value to that handle and read
 * the result back through a ref double, treating any nonzero return code as failure.
 */
using System;

using BRIRIREX.CANBus;

using System.Runtime.InteropServices;

namespace MELSADEX
{
    /// <summary>
    /// Exception indicating malformation in ln table interpolation file
    /// </summary>
    internal class InvalidTableHandleException : Exception
    {
        public InvalidTableHandleException(string message) : base(message)
        {
        }
    }

    internal class BadTableResultException : Exception
    {
        public BadTableResultException(string message) : base(message)
        {
        }
    }

    class TableInterpolation
    {
        /// <summary>
        /// Cdecl must match the native exports; a mismatch corrupts the stack on each call.
        /// </summary>
        [DllImport("TableInterp", EntryPoint = "NewCalTable", CallingConvention = CallingConvention.Cdecl)]
        private static extern int NewCalTable();

        [DllImport("TableInterp", EntryPoint = "DeleteCalTable", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DeleteCalTable(int table_handle);

        /// <summary>
        /// CharSet.Unicode marshals the file name as a UTF-16 string, so the native side must
        /// accept wide characters.
        /// </summary>
        [DllImport("TableInterp", EntryPoint = "LoadCalTableFromFile", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int LoadCalTableFromFile(int table_handle, String filename);

        [DllImport("TableInterp", EntryPoint = "YofX", CallingConvention = CallingConvention.Cdecl)]
        private static extern int YofX(int table_handle, double xVal, ref double yVal);

        [DllImport("TableInterp", EntryPoint = "DYdXofX", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DYdXofX(int table_handle, double xVal, ref double yVal);

        int table_handle;

        public TableInterpolation(string fileName)
        {
            table_handle = NewCalTable();
            // A negative handle is treated as failure before any file is read.
            if(table_handle <0)
                throw new InvalidTableHandleException("The file " + fileName + " does not exits.");
            int result = LoadCalTableFromFile(table_handle, fileName);
            if (result != 0)
            {
                // The handle is released before throwing, since no object will be left to hold it.
                DeleteCalTable(table_handle);
                throw new InvalidTableHandleException("The file " + fileName + " could not be loaded.");
            }
        }

        public double _YofX(double xVal)
        {
            double yValTemp = 0d;
            // The result arrives through the ref argument and is returned only when the call gives
            // 0.
            int result = YofX(table_handle, xVal, ref yValTemp);
            if (result != 0)
                throw new BadTableResultException("Unable to access table handle "+table_handle.ToString()+ ".");
            return yValTemp;
        }

        public double _DYdXofX(double xVal)
        {
            double dyValTemp = 0d;
            int result = DYdXofX(table_handle, xVal, ref dyValTemp);
            if (result != 0)
                throw new BadTableResultException("Unable to access table handle " + table_handle.ToString() + ".");
            return dyValTemp;
        }
    }
}
