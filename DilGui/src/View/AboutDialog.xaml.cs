using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DilGui.Model;

namespace DilGui.View
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public List<SupportingDll> ConfigurationList
        {
            get;
            private set;
        }

        public string CopyrightInformation
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets neither property, so both stay null here.
        /// </summary>
        public AboutDialog()
        {
            InitializeComponent();
        }

        public AboutDialog(string programName, List<SupportingDll> list)
        {
            InitializeComponent();

            ProgramNameLabel.Content    = programName;            
            // Keeps a reference to the caller's list rather than a copy.
            ConfigurationList           = list;

            // put together the copyright information
            CopyrightInformation = "";
            foreach (SupportingDll i in list)
            {
                if (!String.IsNullOrEmpty(i.Copyright))
                {
                    CopyrightInformation += i.Copyright;
                    CopyrightInformation += "\n";
                }

            }

            // set the data context
            this.DataContext = this;
        }

        private void HandleOkButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
