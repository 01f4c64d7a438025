/*
 * Hides WPF message-box prompts behind an interface, so callers ask yes/no questions and show
 * errors or information under a settable title.
 */
using System;
using System.Windows;

namespace DilGui
{
    public interface IMsgBox
    {
        String Title { get; set; }

        MessageBoxResult AskYesNo(string question);

        MessageBoxResult AskYesNoCancel(string question);

        MessageBoxResult Show(String message, MessageBoxButton buttons, MessageBoxImage icon);

        void ShowError(string message);

        void ShowInfo(string message);

    }
}
