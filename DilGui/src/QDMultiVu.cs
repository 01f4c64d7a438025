/*
 * Late-bound wrapper around a COM object whose ProgID is chosen at construction from markers in
 * the application's base directory. Each method packs its arguments, usually starting with
 * hOption, into an object array. It then calls the COM member of the same name through
 * Type.InvokeMember. A COMException or SEHException becomes a return value of 1; a successful call
 * returns the member's own int result. Dispose releases the COM object and clears both fields,
 * after which the methods fail with a null reference, which they do not catch.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace DilGui
{
    public class QDMultiVu : IMultiVu, IDisposable
    {
        /// <summary>
        /// Instance created from objTypeMultiVu; stays null when no type was resolved, and is set
        /// to null by Dispose.
        /// </summary>
        private object objMultiVu;
        /// <summary>
        /// Type resolved from a ProgID; every member is invoked through it by name.
        /// </summary>
        private Type objTypeMultiVu;

        public QDMultiVu()
        {
            // Upper-casing makes the marker test case-insensitive, so a path containing "QdPpms"
            // matches "QDPPMS".
            string folder = System.AppDomain.CurrentDomain.BaseDirectory.ToUpper();
            // The tests run in order, so a path containing several markers takes the first match,
            // and a path with none falls through to the last ProgID.
            if (folder.Contains("QDPPMS"))
                this.objTypeMultiVu = System.Type.GetTypeFromProgID("QD.MULTIVU.PPMS.1");
            else if (folder.Contains("QDVERSALAB"))
                this.objTypeMultiVu = System.Type.GetTypeFromProgID("QD.MULTIVU.VERSALAB.1");
            else if (folder.Contains("QDSQUIDVSM"))
                this.objTypeMultiVu = System.Type.GetTypeFromProgID("QD.MULTIVU.MPMS3.1");
            else // Dynacool    
                this.objTypeMultiVu = System.Type.GetTypeFromProgID("QD.MULTIVU.DYNACOOL.1");

            // GetTypeFromProgID returns null for an unregistered ProgID, so an instance is created
            // only when a type was found.
            if (this.objTypeMultiVu != null)
                this.objMultiVu = System.Activator.CreateInstance(this.objTypeMultiVu);
        }

        /// <summary>
        /// Passed first to most COM calls; this class never sets it, so it stays 0 until assigned
        /// from outside.
        /// </summary>
        public long hOption { get; set; }

        public void Dispose()
        {
            // ReleaseComObject returns the remaining reference count, so looping until it reaches
            // 0 drops every reference held through this runtime callable wrapper.
            if (this.objMultiVu != null)
                while (System.Runtime.InteropServices.Marshal.ReleaseComObject(this.objMultiVu) > 0) ;
            this.objMultiVu = null;
            this.objTypeMultiVu = null;
        }

        public int EnableMenuItem(int msgId, int enbl)
        {
            // The result stays 0 unless the COM member returns another value, or becomes 1 when a
            // COM or SEH exception is caught.
            int rc = 0;
            try
            {
                // Binding is positional, so this order must match the COM member's parameter
                // order.
                object[] x = { this.hOption, msgId, enbl };
                rc = (int)this.objTypeMultiVu.InvokeMember("EnableMenuItem", BindingFlags.InvokeMethod, null, objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }
        public int AddMenuItem(string menuStr, ref int msgId)
        {
            int rc = 0;
            try
            {
                // msgId enters as the third argument; it is marked by-ref below so the COM member
                // can overwrite it inside the array.
                object[] x = { this.hOption, menuStr, msgId };
                ParameterModifier pm = new ParameterModifier(3);
                pm[0] = false;    // input value
                pm[1] = false;    // input value
                pm[2] = true;     // we are going to change this value
                // InvokeMember takes a single ParameterModifier that covers all of the arguments.
                ParameterModifier[] pmod = new ParameterModifier[1];
                pmod[0] = pm;
                rc = (int)this.objTypeMultiVu.InvokeMember("AddMenuItem", BindingFlags.InvokeMethod, null, this.objMultiVu, x, pmod, null, null);
                // The by-ref output is written back into x, not into msgId, so it is read from
                // x[2]; on an exception this line is skipped and msgId keeps its input value.
                msgId = (int)x[2];
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }
        public int CheckMenuItem(int msgId, int setCheck)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, msgId, setCheck };
                rc = (int)this.objTypeMultiVu.InvokeMember("CheckMenuItem", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }
        /// <summary>
        /// Everything is passed by value, so only the return code comes back.
        /// </summary>
        public int RegisterMeasurement(string measureName, string progID, int id)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, measureName, progID, id };
                
                rc = (int)this.objTypeMultiVu.InvokeMember("RegisterMeasurement", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }
        public int DeleteMenuItem(string menuStr, int msgId)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, menuStr, msgId };
                rc = (int)this.objTypeMultiVu.InvokeMember("DeleteMenuItem", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        /// <summary>
        /// Passes just hOption and the handle; the result follows the same 0/1 convention as above.
        /// </summary>
        public int UnRegisterMeasurement(int measHandle)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, measHandle };
                rc = (int)this.objTypeMultiVu.InvokeMember("UnRegisterMeasurement", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        public int SetSeqCmdItem(int measHandle, int seqHandle)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, measHandle, seqHandle  };
                rc = (int)this.objTypeMultiVu.InvokeMember("SetSeqCmdItem", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        public int ClrSeqCmdItem(int measHandle, int seqCmdHandle)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, measHandle, seqCmdHandle };
                rc = (int)this.objTypeMultiVu.InvokeMember("ClrSeqCmdItem", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        /// <summary>
        /// The path string is forwarded unchanged, after hOption.
        /// </summary>
        public int DisplayGraph(string path)
        {
            int rc = 0;
            try
            {
                object[] x = { this.hOption, path };
                rc = (int)this.objTypeMultiVu.InvokeMember("DisplayGraph", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        public int SequenceMeasure(string seqstr)
        {
            int rc = 0;
            try
            {
                // Unlike the menu and measurement calls, this one passes no hOption.
                object[] x = { seqstr };
                rc = (int)this.objTypeMultiVu.InvokeMember("SequenceMeasure", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }

        /// <summary>
        /// Returns nothing and swallows COM and SEH exceptions, so a failed call has no visible
        /// effect.
        /// </summary>
        public void SetHoldoffState(int state)
        {
            try
            {
                // Same case-insensitive folder test as the constructor: under "QDPPMS" the state
                // becomes a text command, and everywhere else the COM member is called directly.
                string folder = System.AppDomain.CurrentDomain.BaseDirectory.ToUpper();
                if (folder.Contains("QDPPMS"))
                {
                    string rply = "";
                    string err = "";
                    // Any other state, for example 0, returns without making any call.
                    if (state == -1) // PPMS only recognizes holdoff mode -1
                    {
                        // The reply and error text are gathered into locals and then discarded.
                        this.SendPpmsCommand("HOLDOFF -1", ref rply, ref err, 0, 0);
                    }
                }
                else
                {
                    object[] x = { state };
                    this.objTypeMultiVu.InvokeMember("SetHoldoffState", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
                }
            }
            catch (COMException)
            {
            }
            catch (SEHException)
            {
            }
        }

        public int GetMacroState()
        {
            int rc = 0;
            try
            {
                // Passes no arguments; on an exception the result stays 0 rather than 1, unlike
                // the other int methods.
                object[] x = { };
               rc = (int)this.objTypeMultiVu.InvokeMember("GetMacroState", BindingFlags.InvokeMethod, null, this.objMultiVu, x);
            }
            catch (COMException)
            {
            }
            catch (SEHException)
            {
            }
            return rc;
        }

        /// <summary>
        /// Returns the COM result code, and passes back the reply and error text through the ref
        /// parameters.
        /// </summary>
        public int SendPpmsCommand(string cmd, ref string reply, ref string error, int device, double timeout)
        {
            int rc = 0;
            try
            {
                // The caller's incoming reply and error values are not sent; empty strings fill
                // those slots and are replaced by the COM output.
                object[] x = { cmd, "", "", device, timeout  };
                ParameterModifier pm = new ParameterModifier(5);
                pm[0] = false;    // ByVal Command As String
                // These by-ref flags let InvokeMember copy the COM output back into x[1] and x[2].
                pm[1] = true;     // ByRef Reply As String
                pm[2] = true;     // ByRef Error As String
                pm[3] = false;    // ByVal Device As Long
                pm[4] = false;    // ByVal TimeoutInSeconds As Double
                ParameterModifier[] pmod = new ParameterModifier[1];
                pmod[0] = pm;
                rc = (int)this.objTypeMultiVu.InvokeMember("SendPpmsCommand", BindingFlags.InvokeMethod, null, this.objMultiVu, x, pmod, null, null);
                // Read back after the call; if an exception is caught, both ref arguments keep the
                // caller's original values.
                reply = (string)x[1];
                error = (string)x[2];
            }
            catch (COMException)
            {
                rc = 1;
            }
            catch (SEHException)
            {
                rc = 1;
            }
            return rc;
        }
    }
}
