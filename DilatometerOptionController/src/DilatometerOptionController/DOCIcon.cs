using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DilatometerOptionController
{
    /// <summary>
    /// The server's tray icon, with the menu items About and Exit. Exit ends the message loop that
    /// Program.Main runs, refused like a remote Shutdown while a scan or a view runs.
    /// </summary>
    internal class DOCIcon : IDisposable
    {
        private readonly NotifyIcon notifyIcon = new NotifyIcon();

        public void Display()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add("About", null, (s, e) => MessageBox.Show(
                "Dilatometer Option Controller " + Assembly.GetExecutingAssembly().GetName().Version, "About"));
            menu.Items.Add("Exit", null, (s, e) =>
            {
                var error = Program.controller.CanShutdown();
                if (error != null) MessageBox.Show(error.Message, "Exit");
                else Application.Exit();
            });
            notifyIcon.ContextMenuStrip = menu;
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.Text = "Dilatometer Option Controller";
            notifyIcon.Visible = true;
        }

        public void Dispose()
        {
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}
