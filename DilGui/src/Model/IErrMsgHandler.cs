using System.Collections.Generic;
using System.Linq;
using DilatometerOptionController;

namespace DilGui.Model
{
    /// <summary>
    /// A function interface for handling error messages that come back from the AutoLoader.
    /// 
    /// Since the autoloader checks input for errors, these checks should be enough to catch
    /// a "bad" input and to return the input back to the user for fixing.
    /// </summary>
    public interface IErrMsgHandler
    {
        /// <summary>
        /// General-use error message handler that pops up a dialog box to check with
        /// the user for how to continue based own the error messages given
        /// </summary>
        /// <param name="errMsgList"></param>
        /// <returns></returns>
        bool HandleErrMsgsAndContinue(List<ErrorMessage> errMsgList);
    }
}
