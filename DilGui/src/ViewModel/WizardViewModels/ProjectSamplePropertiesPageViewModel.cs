using System;
using System.CodeDom;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DilGui.Model;

namespace DilGui.ViewModel.WizardViewModels
{
    /// <summary>
    /// Page for choosing a project, with the current sample cell properties shown read-only. Next
    /// is allowed only when sample name, slot, cell serial and probe serial are all non-empty.
    /// </summary>
    public class ProjectSamplePropertiesPageViewModel : WizardPageViewModelBase
    {
        public RelayCommand NewProjectCommand
        {
            get;
            private set;
        }

        public RelayCommand OpenProjectCommand
        {
            get;
            private set;
        }
        public RelayCommand OpenRecentProjectCommand
        {
            get;
            private set;
        }

        public RelayCommand NewSampleCellPropertyCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// All commands are always enabled. Loading in the constructor shows a project that was
        /// already open before the wizard started, so IsValid is meaningful on the first check.
        /// </summary>
        public ProjectSamplePropertiesPageViewModel(IMainModel inMainModel)
            : base(inMainModel)
        {
            //create commands to handle our three project commands
            NewProjectCommand       = new RelayCommand(CreateNewProject,    AlwaysEnableThisCommand);
            OpenProjectCommand      = new RelayCommand(OpenProject,         AlwaysEnableThisCommand);
            OpenRecentProjectCommand= new RelayCommand(OpenRecentProject,   AlwaysEnableThisCommand);

            //create command to handle sample property. YES it might not look like it is a Sample Property...
            //but I am avoiding a name change of the variable because it breaks the relationship to the menu.
            NewSampleCellPropertyCommand
                                    = new RelayCommand(CreateNewSampleCellProperty, AlwaysEnableThisCommand);

            //load whatever we are currently using.
            LoadCurrentSampleCellProperties();

        }

        #region ExposedProperties

        public string CurrentProjectPath
        {
            get
            {
                return _model.CurrentProjectPath;
            }            
        }

        public string CurrentProject
        {
            get
            {
                // Returns the text after the last backslash, and only backslash counts as a
                // separator. Example: "C:\Data\ProjA" gives "ProjA". A path ending in a backslash
                // gives "".
                if (String.IsNullOrEmpty(CurrentProjectPath))
                    return "";
                
                char[] delimiterChars   = { '\\' };            
                string[] projectPathParts = CurrentProjectPath.Split(delimiterChars);            
                return projectPathParts.Last();
            }            
        }

        //used to populate the recent menu...
        public ObservableCollection<MenuItem> RecentProjects
        {
            // A new collection is built on every read, so the menu shows the model's list as it
            // was when the binding last read it. Each item passes its own path as the command
            // parameter.
            get
            {
                ObservableCollection<MenuItem> recentProjectsMenuItems = new ObservableCollection<MenuItem>();
                foreach (string projectPath in _model.RecentProjects)
                {
                    MenuItem menuItem       = new MenuItem();

                    //make the header of the menu item the textual path to the project.
                    menuItem.Header         = projectPath;

                    //have the action of the menu item call the OpenRecentProjectCommand, 
                    //which is called with the path as the arugment
                    menuItem.Command        = OpenRecentProjectCommand;
                    menuItem.CommandParameter = projectPath;

                    recentProjectsMenuItems.Add(menuItem);
                }

                return recentProjectsMenuItems;
            }            
        }

        /******* SAMPLE CELL PROPERTY data in read-only format********/

        public string SampleName
        {
            get
            {
                return _sampleName;
            }

            private set
            {
                _sampleName = value;
                RaisePropertyChanged("SampleName");
            }
        }
        private string _sampleName;

        public string SampleComment
        {
            get
            {
                return _sampleComment;
            }

            private set
            {
                _sampleComment = value;
                RaisePropertyChanged("SampleComment");
            }
        }
        private string _sampleComment;

        public double SampleLength
        {
            get
            {
                return _sampleLength;
            }

            private set
            {
                _sampleLength = value;
                RaisePropertyChanged("SampleLength");
            }
        }
        private double _sampleLength;

        public double RotatorAngle
        {
            get
            {
                return _rotatorAngle;
            }

            private set
            {
                _rotatorAngle = value;
                RaisePropertyChanged("RotatorAngle");
            }
        }
        private double _rotatorAngle;

        public string SampleSlot
        {
            get
            {
                return _sampleSlot;
            }

            private set
            {
                _sampleSlot = value;
                RaisePropertyChanged("SampleSlot");
            }
        }
        private string _sampleSlot;

        public string CellSerialNum
        {
            get
            {
                return _cellSerialNumber;
            }

            private set
            {
                _cellSerialNumber = value;
                RaisePropertyChanged("CellSerialNum");
            }
        }
        private string _cellSerialNumber;

        public string ProbeSerialNum
        {
            get
            {
                return _probeSerialNumber;
            }

            private set
            {
                _probeSerialNumber = value;
                RaisePropertyChanged("ProbeSerialNum");
            }
        }
        private string _probeSerialNumber;


        #endregion

        //Define a helper function to handle to call to model for new project
        public void CreateNewProject(object obj)
        {
            // Each project command refreshes names, properties and validity afterwards, whatever
            // the model's handler did.
            _model.HandleNewProject(obj);
            UpdateProjectAndSampleCellPropertiesAndNextButton();
        }



        //Define a helper function to handle the call to the model for open project
        public void OpenProject(object obj)
        {
            _model.HandleOpenProject(obj);
            UpdateProjectAndSampleCellPropertiesAndNextButton();
        }

        //Define a helper function to handle the call to the model for open recent project
        public void OpenRecentProject(object obj)
        {
            _model.HandleOpenRecentProject(obj);
            UpdateProjectAndSampleCellPropertiesAndNextButton();
        }


        //Define a helper function to handle the call to the model for new sample properties
        public void CreateNewSampleCellProperty(object obj)
        {
            //yes, I know, the name is bad building.  If you were to follow the call tree you would
            //find out that "handleNewSampleCellPropertiesActivate" would show you the sample cell properties
            //dialog, which in turn lets you create a new set of sample properties.
            _model.HandleNewSampleCellPropertiesActivate(null);

            // Refresh after the properties dialog so IsValid sees the values it may have changed.
            UpdateProjectAndSampleCellPropertiesAndNextButton();
        }

        internal override bool IsValid()
        {
            // Comment, length and angle are not checked, so a length of 0.0 still allows Next.
            bool result = (!String.IsNullOrEmpty(this.SampleName)) &&
                          (!String.IsNullOrEmpty(this.SampleSlot)) &&
                          (!String.IsNullOrEmpty(this.CellSerialNum)) &&
                          (!String.IsNullOrEmpty(this.ProbeSerialNum));
            return result;
        }

        //Define a helper function to update all the properties which change
        //when a different project is selected, as well as update the command validity.
        private void UpdateProjectAndSampleCellPropertiesAndNextButton()
        {
            
            // Order matters: names first, then the properties reload, and IsValid last because it
            // reads the freshly loaded fields.
            RaisePropertyChanged("CurrentProjectPath");
            RaisePropertyChanged("CurrentProject");

            //and we represent the sample cell properties as well, so we have to start looking around for that too.
            LoadCurrentSampleCellProperties();

            //finally we tell the wizard that we may have changed the validity of the next button.
            RaisePropertyChanged("IsValid");
        }

        //Define a helper function to load the sample cell properties file
        //based on recent opening of project. Ultimately, the call will go through to the
        //main model, which will look at the "current" project and set of cell properties
        //which may or may not have changed.  This function will handle an already open project
        //or one which was opened due to the command CreateNewProject, OpenProject or openRecentProject
        private void LoadCurrentSampleCellProperties()
        {

            // Both a project path and a properties path are needed. Otherwise every field is reset
            // to empty or zero, which makes IsValid false.
            if (!String.IsNullOrEmpty(CurrentProjectPath) &&
                !String.IsNullOrEmpty(_model.CurrentSampleCellPropPath))
            {
                LoadSampleCellPropertiesFromPath(_model.CurrentSampleCellPropPath);
            }
            else
            {
                SampleName = "";
                SampleComment = "";
                SampleLength = 0.0;
                RotatorAngle = 0.0;
                SampleSlot = "";
                CellSerialNum = "";
                ProbeSerialNum = "";
            }

        }

        private void LoadSampleCellPropertiesFromPath(string path)
        {
            SampleCellPropContainer container = this._model.GetSampleCellProperties(path);
                                          
            // Length is copied from the millimetre field and angle from the degree field, without
            // conversion.
            SampleName      = container.SampleName;                
            SampleComment   = container.SampleComment;             
            SampleLength    = container.SampleLength_mm;            
            RotatorAngle    = container.RotatorAngle_deg;            
            SampleSlot      = container.SampleSlot;            
            CellSerialNum   = container.CellSerialNumber;            
            ProbeSerialNum  = container.ProbeSerialNumber;            
        }


        //everything is alwyas available...
        private bool AlwaysEnableThisCommand(object obj)
        {
            return true;
        }
    }
}
