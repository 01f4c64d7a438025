using System.Windows;

namespace DilGui
{
    // This is the implementation of the interface that hides the details of using the framework
    // message box API.  It makes it easier to write unit tests for components that use the
    // message box.
    public class MsgBox : IMsgBox
    {
        /// <summary>
        /// Title is the caption of every box this instance shows.
        /// </summary>
        public MsgBox(string title)
        {
            Title = title;
        }

        public string Title { get; set; }

        public void ShowInfo(string message)
        {
            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ShowError(string message)
        {
            // Errors are shown with the Exclamation icon.
            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public MessageBoxResult AskYesNo(string question)
        {
            return MessageBox.Show(question, Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// The result is Yes, No or Cancel. Closing the box with Esc or its close button gives
        /// Cancel.
        /// </summary>
        public MessageBoxResult AskYesNoCancel(string question)
        {
            return MessageBox.Show(question, Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        public MessageBoxResult Show(string message, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return MessageBox.Show(message, Title, buttons, icon);
        }
    }
}
