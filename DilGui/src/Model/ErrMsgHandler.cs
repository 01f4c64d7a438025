/*
 * Turns a list of error messages into message boxes and returns whether the current operation
 * should go on. Messages are sorted by severity and handled in a fixed order: any fatal error
 * stops the operation before the user is asked anything. Conditional errors each ask the user
 * whether to continue, and informational ones are only shown.
 */
using System.Collections.Generic;
using System.Windows;
using DilGui.Model.DataContainers;

namespace DilGui.Model
{
    public class ErrMsgHandler : IErrMsgHandler
    {
        private readonly IMsgBox _msgBox;

        public ErrMsgHandler(IMsgBox inMsgBox)
        {
            _msgBox = inMsgBox;
        }

        /// <summary>
        /// Example: one conditional and one informational message. If the user answers Yes, the
        /// informational box follows and the result is true; if the answer is No, the result is
        /// false and the informational message is never shown. If there is any fatal message, only
        /// the fatal messages appear.
        /// </summary>
        public bool HandleErrMsgsAndContinue(List<DilatometerOptionController.ErrorMessage> errMsgList)
        {
            if (errMsgList.Count == 0)
            {
                return true; // no errors to handle so no failure
            }
            List<string> fatalErrList = new List<string>();
            List<string> conditionalErrList = new List<string>();
            List<string> informationalErrList = new List<string>();
            SortErrorList(errMsgList, fatalErrList, conditionalErrList, informationalErrList);
            if (fatalErrList.Count > 0)
            {
                DisplayFatalErrorList(fatalErrList);
                return false;
            }
            if (conditionalErrList.Count > 0)
            {
                bool contSelected = DisplayConditionalWarningsAndCheckToContinue(conditionalErrList);
                if (contSelected == false)
                {
                    return false;
                }
            }

            if (informationalErrList.Count > 0)
            {
                return DisplayInformationalWarningsAndContinue(informationalErrList);
            }
            return true;
        }

        private static void SortErrorList(List<DilatometerOptionController.ErrorMessage> errMsgList, List<string> fatalErrList, List<string> conditionalErrList,
            List<string> informationalErrList)
        {
            // The severity checks are separate, so each message goes to the list for its own
            // severity, keeping its original order.
            foreach (DilatometerOptionController.ErrorMessage errMsg in errMsgList)
            {
                if (errMsg.Severity == DilatometerOptionController.ErrorMessage.ErrorSeverity.Fatal)
                {
                    fatalErrList.Add(errMsg.Message);
                }
                if (errMsg.Severity == DilatometerOptionController.ErrorMessage.ErrorSeverity.Conditional)
                {
                    conditionalErrList.Add(errMsg.Message);
                }
                if (errMsg.Severity == DilatometerOptionController.ErrorMessage.ErrorSeverity.Informational)
                {
                    informationalErrList.Add(errMsg.Message);
                }
            }
        }

        /// <summary>
        /// Each fatal message gets its own "Error: " box, then one last box states that the
        /// operation will not continue.
        /// </summary>
        private void DisplayFatalErrorList(List<string> fatalErrList)
        {
            foreach (string fatalErr in fatalErrList)
            {
                string fatalErrMsg = "Error: " + fatalErr;
                _msgBox.ShowError(fatalErrMsg);
            }
            string willNotContinue = "Will not continue operation.";
            _msgBox.ShowError(willNotContinue);
        }

        /// <summary>
        /// Stops at the first No or Cancel, so later conditional messages are never shown; only a
        /// Yes moves on to the next one.
        /// </summary>
        private bool DisplayConditionalWarningsAndCheckToContinue(List<string> conditionalErrList)
        {
            foreach (string conditionalErr in conditionalErrList)
            {
                string conditionalErrMsg = string.Format("Error: {0}\n\nWould you like to continue anyway?", conditionalErr);
                MessageBoxResult response = _msgBox.AskYesNoCancel(conditionalErrMsg);
                if (response == MessageBoxResult.No || response == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            return true; //The user is okay continuing despite the errors.
        }

        /// <summary>
        /// Informational messages also carry the "Error: " prefix but use ShowInfo, and they can
        /// never stop the operation.
        /// </summary>
        private bool DisplayInformationalWarningsAndContinue(List<string> informationalErrList)
        {
            foreach (string informationalErr in informationalErrList)
            {
                string informationalErrMsg = "Error: " + informationalErr;
                _msgBox.ShowInfo(informationalErrMsg);

            }
            return true;
        }
    }
}
