using System;
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Logic.Params;
using VALVINOR.Logic.Savers;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A script: its root step (Logic), input parameters and variables. Saved as DataContract XML
    /// by <see cref="FileSaver"/>; Path is where it was read from or is saved to, not part of the
    /// file.
    /// </summary>
    [DataContract]
    public partial class Script : PropertyChangedCatcher, IRobotizationFile
    {
        private IFileSystem _fileSystem;
        private string _name;
        private string _path;
        private AbstractStep _logic;
        private ObservableCollection<Parameter> _params = new ObservableCollection<Parameter>();
        private ObservableCollection<Variable> _variables = new ObservableCollection<Variable>();

        public Script(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        [DataMember]
        public string Name
        {
            get => _name;
            set { if (string.Equals(_name, value)) return; _name = value; RaisePropertyChanged(nameof(Name)); }
        }

        /// <summary> The root step; its children are the script's top-level steps. </summary>
        [DataMember]
        public AbstractStep Logic
        {
            get => _logic;
            set { if (ReferenceEquals(_logic, value)) return; _logic = value; RaisePropertyChanged(nameof(Logic)); }
        }

        [DataMember]
        public ObservableCollection<Parameter> Params
        {
            get => _params;
            set { if (ReferenceEquals(_params, value)) return; _params = value; RaisePropertyChanged(nameof(Params)); }
        }

        [DataMember]
        public ObservableCollection<Variable> Variables
        {
            get => _variables;
            set { if (ReferenceEquals(_variables, value)) return; _variables = value; RaisePropertyChanged(nameof(Variables)); }
        }

        [DataMember]
        public Version PlatformVersion { get; set; }

        public string Path
        {
            get => _path;
            set { if (string.Equals(_path, value)) return; _path = value; RaisePropertyChanged(nameof(Path)); }
        }

        /// <summary> Writes the script to <see cref="Path"/>. </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(Path))
            {
                throw new InvalidOperationException(Properties.LocalizedStrings.ScriptPathError_EmptyPath);
            }

            new FileSaver(_fileSystem ??= new FileSystem(), Path).Save(this);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Collections missing from older files are read as null.
            Params ??= new ObservableCollection<Parameter>();
            Variables ??= new ObservableCollection<Variable>();
        }

        /// <summary> Removes the steps from the script tree. </summary>
        public void DeleteSteps(AbstractStep[] steps, bool withEvent)
        {
            foreach (var step in steps)
            {
                step.Detach(withEvent);
            }
        }
    }
}
