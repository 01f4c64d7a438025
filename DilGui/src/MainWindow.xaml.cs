using System.Diagnostics;
using DilGui.Model;
using DilGui.View;

namespace DilGui
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Tcp;
    using System.Windows;
    using System.Windows.Controls;
    using DilGui.ViewModel;
    using RemoteServerInterface;

    /// <summary>
    /// Dilatometer GUI to support the Dilatometer Option
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Application name and title for error messages.
        /// </summary>
        public const string ApplicationName = "Dilatometer Option";

        /// <summary>
        /// Object to talk to DOC over TCP/IP
        /// </summary>
        private IRemoteServerInterface remService;

        /// <summary>
        /// TCP/IP channel used to talk to the DOC
        /// </summary>
        private TcpClientChannel _channel;

        /// <summary>
        /// Tell the DOC to use the Simulator
        /// </summary>
        private bool isRunDocInSimMode;

        /// <summary>
        /// Start / stop usage of fake DOC
        /// </summary>
        private bool isGuiUsingFakeDoc;

        private MainModel _model;

        private readonly MsgBox _msgBox;

        public ISequenceManager SequenceManager;

        private readonly List<SupportingDll> _supportLibList = new List<SupportingDll>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class for the Dilatometer GUI.
        /// </summary>
        /// <param name="mulitVuiPtr">
        /// The pointer into MultiVu for Client DLLs.
        /// </param>
        /// <param name="bSimulating">
        /// True if the GUI should be started in <b>simulation</b> mode.
        /// </param>
        public MainWindow(IMultiVu mulitVuiPtr, int bSimulating)
        {
            // Created first because CreateRemoteService reports connection errors through it.
            this._msgBox = new MsgBox(MainWindow.ApplicationName);
            this.InitializeComponent();
            this.isRunDocInSimMode = (bSimulating != 0);
            this.isGuiUsingFakeDoc = false;
            // Order matters: the controller process is launched, then the client channel is
            // registered, then the proxy is created.
            this.StartTheDoc();
            this.InitializeChannelServices();
            this.CreateRemoteService();
            DialogProvider dialogProvider = new DialogProvider();
            this._model = new MainModel(this._msgBox, this.remService, dialogProvider, new ErrMsgHandler(this._msgBox), mulitVuiPtr);
            MainViewModel mainVM = new MainViewModel(this._model, this._msgBox);
            this.DataContext = mainVM;
            dialogProvider.DataContextProvider = mainVM;
            // An empty handler is attached only while Initialize runs. Removing it with a fresh
            // delegate works because delegate equality compares target and method.
            mainVM.PropertyChanged += new global::System.ComponentModel.PropertyChangedEventHandler(this.TemporaryEventListener);
            this._model.Initialize();
            mainVM.PropertyChanged -= new global::System.ComponentModel.PropertyChangedEventHandler(this.TemporaryEventListener);
            // Entries added before a failure stay in the list; later ones are skipped.
            this.MakeListOfAssembliesForAboutDialog();
            this.SequenceManager = new global::DilGui.SequenceManager(this._model, mulitVuiPtr);
        }

        /// <summary>
        /// Start up the Dilatometer Option controller.
        /// </summary>
        private void StartTheDoc()
        {
            // Nothing is launched if any process with this name already exists; the GUI then
            // connects to that one.
            Process[] controller = Process.GetProcessesByName("DilatometerOptionController");
            if (controller.Length <= 0)
            {
                try
                {
                    if (!this.isGuiUsingFakeDoc)
                    {
                        Process docProcess = new Process();
                        // When BaseDirectory ends with a separator, as it normally does, the first
                        // GetParent only strips it. For example, "C:\A\B\" yields "C:\A", so the
                        // controller is expected at
                        // "C:\A\Dilatometer\System\DilatometerOptionController.exe".
                        string rootFolder = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
                        docProcess.StartInfo.FileName = rootFolder + @"\Dilatometer\System\DilatometerOptionController.exe";
                        // "-s" is passed only in simulation mode; otherwise there are no
                        // arguments.
                        docProcess.StartInfo.Arguments = this.isRunDocInSimMode ? "-s" : "";
                        docProcess.EnableRaisingEvents = true;
                        docProcess.Start();
                    }
                }
                #region CATCH_BLOCK
                catch (Exception ex)
                {
                    // The wrapped rethrow makes the constructor fail, so no window is built.
                    System.Windows.MessageBox.Show("Exception: " + ex.Message);
                    throw new Exception("Error starting the Dilatometer Option Controller: " + ex.Message);
                }
                #endregion CATCH_BLOCK
            }
        }

        /// <summary>
        /// Initialize the TCP/IP interface.
        /// </summary>
        private void InitializeChannelServices()
        {
			this._channel = new TcpClientChannel();
			// Passing true for ensureSecurity asks for a secured channel, and the controller's
			// server channel has to accept that. Registering a channel of the same name twice
			// throws, so Shutdown unregisters before anything registers again.
			// Mono refuses a secured tcp channel, so there it is registered unsecured.
			ChannelServices.RegisterChannel(this._channel, Type.GetType("Mono.Runtime") == null);
        }

        /// <summary>
        /// Create a remote service to talk to the DOC.
        /// </summary>
        private void CreateRemoteService()
        {
            try
            {
                if (this.isGuiUsingFakeDoc)
                {
                    this.remService = new FakeRemoteServiceInterface();
                }
                else
                {
					// The port and object URI must match what the controller publishes. GetObject
					// only builds a proxy, so an unreachable controller shows up on the first
					// remote call, not here.
					this.remService = (IRemoteServerInterface)Activator.GetObject(typeof(IRemoteServerInterface), "tcp://localhost:9988/RemoteServerInterface");
                }
            }
            #region CATCH_BLOCK
            catch (Exception exc)
            {
				this._msgBox.ShowError("Exception connecting to DOC through RemoteServerInterface: " + exc.Message);
				this.Close();
            }
            #endregion CATCH_BLOCK
        }

        /// <summary>
        /// Perform any required actions to shut down and close the application.
        /// </summary>
        /// <returns>
        /// True if a request has been made to shut down the DOC. False if the user changed their mind.
        /// </returns>
        public bool Shutdown()
        {
            // The remote proxy and channel are dropped before the user is asked anything.
            var vm = this.DataContext as MainViewModel;

            // temporarily stop the model/viewmodel polling
            vm.ShutdownTimers();

            this.remService = null;
            ChannelServices.UnregisterChannel(this._channel);
            this._channel = null;

            // ask about shutting down the DOC
            string promptMsg = "Would you like to shut down the Dilatometer Option Controller?";
            MessageBoxResult result = this._msgBox.AskYesNo(promptMsg);
            // Starts as true, so answering No, or an exception from ShutdownDoc, still returns
            // true.
            bool isDocStopped = true;
            if (result == MessageBoxResult.Yes)
            {
                #region CATCH_BLOCK
                try
                {
                    isDocStopped = this._model.ShutdownDoc();

                    // user aborted the shutdown - restart the timers and list of mods
                    if (!isDocStopped)
                    {
                        // Timers and the remote connection are restored only when ShutdownDoc
                        // returns false.
                        vm.RestartTimers();
                        this.InitializeChannelServices();
                        this.CreateRemoteService();
                    }
                }
                catch (Exception ex)
                {
                    var msgStr = "Error encountered while shutting down the Dilatometer Option Controller: " + ex.Message;
                    _msgBox.Show(msgStr, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                #endregion CATCH_BLOCK
            }

            return isDocStopped;
        }

        private void TemporaryEventListener(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Handle closing the GUI window.  Close it by hiding it instead since the DOC 
        /// may still be running.
        /// </summary>
        /// <param name="e">If true cancels the close operation.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Every close is cancelled and the window is only hidden, so HandleExit and the system
            // menu never end the process here.
            e.Cancel = true;
            this.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Handle the user selecting File/Exit.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event of the sender.</param>
        private void HandleExit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handle the user closing the window from the system menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event of the sender.</param>
        private void HandleWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            #region CATCH_BLOCK
            try
            {
                e.Cancel = false;
            }
            catch (Exception exc)
            {
				this._msgBox.ShowError("Error during shutdown: " + exc.Message);
                System.Windows.Application.Current.Shutdown();
            }
            #endregion CATCH_BLOCK
        }

        public void HandleHelpAbout()
        {
			var dialog = new DilGui.View.AboutDialog(MainWindow.ApplicationName, this._supportLibList);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Uses the same root folder as StartTheDoc.
        /// </summary>
        private void MakeListOfAssembliesForAboutDialog()
        {
            try
            {
                string rootFolder = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
                rootFolder += @"\Dilatometer\System\";

                this._supportLibList.Add(new SupportingDll(rootFolder + @"DilatometerOptionController.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"DilGui.dll", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"RemoteServerInterface.dll", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"DilCapture.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"DilSlicer.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"MVTransform.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"MVFilter.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"MVMerge.exe", true));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"Newtonsoft.Json.dll", false));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"Mono.Options.dll", false));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"Autofac.dll", false));
                this._supportLibList.Add(new SupportingDll(rootFolder + @"MathNet.Numerics.dll", false));
            }
            catch (Exception ex)
            {
                string errStr = "Error gathering .dll/.exe information for the \"About\" dialog: " + ex.Message;
                _msgBox.ShowError(errStr);
            }
        }


        /// <summary>
        /// Display the New/Blank Measurement menu when the New Measurement button is pressed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event of the sender.</param>
        private void NewMeasurementButton_Click(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).ContextMenu.IsEnabled = true;
            (sender as System.Windows.Controls.Button).ContextMenu.PlacementTarget = (sender as System.Windows.Controls.Button);
            (sender as System.Windows.Controls.Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Display the New/Blank View menu when the New View button is pressed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event of the sender.</param>
        private void NewViewButton_Click(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).ContextMenu.IsEnabled = true;
            (sender as System.Windows.Controls.Button).ContextMenu.PlacementTarget = (sender as System.Windows.Controls.Button);
            (sender as System.Windows.Controls.Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The sender must be a Button with a ContextMenu. The menu opens to the button's right.
        /// </summary>
        private void ProjectButton_Click(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).ContextMenu.IsEnabled = true;
            (sender as System.Windows.Controls.Button).ContextMenu.PlacementTarget = (sender as System.Windows.Controls.Button);
            (sender as System.Windows.Controls.Button).ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            (sender as System.Windows.Controls.Button).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// The template item's DataContext is expected to be a BaseViewContainer. CanExecute is
        /// queried with null, while Execute gets the view's Path.
        /// </summary>
        private void StopRunningView(object sender, RoutedEventArgs e)
        {
			var source = ((FrameworkElement)sender).DataContext as BaseViewContainer;
			var viewModel = this.DataContext as MainViewModel;
            if ((viewModel != null)
                 && viewModel.StopViewCommand.CanExecute(null)
                 && (source != null))
            {
                viewModel.StopViewCommand.Execute(source.Path);
            }
        }

        /// <summary>
        /// Same lookup as StopRunningView. The view's Path is handed to the open-graph command.
        /// </summary>
        private void ShowViewGraph(object sender, RoutedEventArgs e)
        {
			var source = ((FrameworkElement)sender).DataContext as BaseViewContainer;
			var viewModel = this.DataContext as MainViewModel;
            if ((viewModel != null) 
                && viewModel.OpenViewGraphCommand.CanExecute(null)
                && (source != null))
            {
                viewModel.OpenViewGraphCommand.Execute(source.Path);
            }
        }
    }
}
