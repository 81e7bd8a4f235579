using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Logic.Savers;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A robot project (.pixproj): its files with one main script, dependencies and Master upload
    /// ids. File paths are kept relative to the project folder; FilePath is not part of the file.
    /// </summary>
    [DataContract]
    public class RobotizationProject : PropertyChangedCatcher, IRobotizationProject, IRobotizationFile
    {
        private string _filePath;
        private string _name;
        private string _description;

        public RobotizationProject(string filePath)
        {
            FilePath = filePath;
            Name = System.IO.Path.GetFileNameWithoutExtension(filePath);
            Version = new Version(1, 0, 0);
        }

        public string FilePath
        {
            get => _filePath;
            internal set { if (string.Equals(_filePath, value)) return; _filePath = value; RaisePropertyChanged(nameof(FilePath)); }
        }

        [DataMember]
        public string Name
        {
            get => _name;
            set { if (string.Equals(_name, value)) return; _name = value; RaisePropertyChanged(nameof(Name)); }
        }

        [DataMember]
        public string Description
        {
            get => _description;
            set { if (string.Equals(_description, value)) return; _description = value; RaisePropertyChanged(nameof(Description)); }
        }

        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public Version PlatformVersion { get; set; }

        [DataMember]
        public int? MasterUploadId { get; set; }

        [DataMember]
        public List<RobotizationProjectFile> Files { get; private set; } = new List<RobotizationProjectFile>();

        [DataMember]
        public List<ProjectDependency> Dependencies { get; set; } = new List<ProjectDependency>();

        [DataMember]
        public List<ProjectMaterUploadId> ProjectMaterUploadIds { get; set; } = new List<ProjectMaterUploadId>();

        [DataMember]
        public ObservableCollection<string> ProjectNamespaces { get; private set; } = new ObservableCollection<string>();

        IReadOnlyList<IRobotizationProjectFile> IRobotizationProject.Files => Files;

        IReadOnlyList<ProjectDependency> IRobotizationProject.Dependencies => Dependencies;

        private string Directory => System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FilePath));

        /// <summary> Adds a file (absolute, or relative to the project folder); an added file is returned as it is. </summary>
        public IRobotizationProjectFile AddFile(string filePath)
        {
            var relativePath = ToRelative(filePath);
            var file = Files.Find(x => x.Path == relativePath);
            if (file == null)
            {
                file = new RobotizationProjectFile { Path = relativePath };
                Files.Add(file);
            }

            return file;
        }

        public void RemoveFile(string relativePath)
        {
            relativePath = ToRelative(relativePath);
            Files.RemoveAll(x => x.Path == relativePath);
        }

        /// <summary> Marks the file as the main script and clears the mark on every other file. </summary>
        public void SetMainScript(string relativePath)
        {
            relativePath = ToRelative(relativePath);
            if (Files.All(x => x.Path != relativePath))
            {
                throw new FileNotFoundException(relativePath);
            }

            foreach (var file in Files)
            {
                file.IsMain = file.Path == relativePath;
            }
        }

        public void RenameFile(string oldRelativePath, string newRelativePath)
        {
            oldRelativePath = ToRelative(oldRelativePath);
            var file = Files.Find(x => x.Path == oldRelativePath) ?? throw new FileNotFoundException(oldRelativePath);
            file.Path = ToRelative(newRelativePath);
        }

        /// <summary> Renames the project file on disk (keeping its extension) and, if asked, the project. </summary>
        public void RenameProjectFile(string newFileName, bool withProjectName = false)
        {
            var newPath = System.IO.Path.Combine(Directory, System.IO.Path.GetFileNameWithoutExtension(newFileName) + System.IO.Path.GetExtension(FilePath));
            if (File.Exists(FilePath))
            {
                File.Move(FilePath, newPath);
            }

            FilePath = newPath;
            if (withProjectName)
            {
                Name = System.IO.Path.GetFileNameWithoutExtension(newFileName);
            }
        }

        public void Save()
        {
            new FileSaver(FilePath).Save(this);
        }

        public void AddOrUpdateMasterUploadId(string masterUrl, int? masterUploadId)
        {
            var item = ProjectMaterUploadIds.Find(x => x.Url == masterUrl);
            if (item == null)
            {
                ProjectMaterUploadIds.Add(new ProjectMaterUploadId { Url = masterUrl, MasterUploadId = masterUploadId });
            }
            else
            {
                item.MasterUploadId = masterUploadId;
            }
        }

        public int? GetMasterUploadId(string masterUrl) => ProjectMaterUploadIds.Find(x => x.Url == masterUrl)?.MasterUploadId;

        private string ToRelative(string path)
        {
            return System.IO.Path.IsPathRooted(path) ? System.IO.Path.GetRelativePath(Directory, path) : path;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Lists missing from older files are read as null.
            Files ??= new List<RobotizationProjectFile>();
            Dependencies ??= new List<ProjectDependency>();
            ProjectMaterUploadIds ??= new List<ProjectMaterUploadId>();
            ProjectNamespaces ??= new ObservableCollection<string>();
        }
    }
}
