using VALVINOR.Logic.Savers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace VALVINOR.Logic
{
    /// <summary>
    /// Represent common robotization project interface
    /// </summary>
    public interface IRobotizationProject
    {
        /// <summary>
        /// Path to project file
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Represent project name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Represent project description
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Represent project version
        /// </summary>
        /// <example>1.0.0</example>
        System.Version Version { get; set; }

        /// <summary>
        /// Represent project master upload id
        /// </summary>
        int? MasterUploadId { get; set; }

        /// <summary>
        /// Represent project files
        /// </summary>
        IReadOnlyList<IRobotizationProjectFile> Files { get; }

        /// <summary>
        /// Represent project dependencies
        /// </summary>
        IReadOnlyList<VALVINOR.Logic.ProjectDependency> Dependencies { get; }

        /// <summary>
        /// Add project file
        /// </summary>
        IRobotizationProjectFile AddFile(string filePath);

        /// <summary>
        /// Remove project file
        /// </summary>
        void RemoveFile(string relativePath);

        /// <summary>
        /// Set project main script
        /// </summary>
        void SetMainScript(string relativePath);

        /// <summary>
        /// Rename project file
        /// </summary>
        void RenameFile(string oldRelativePath, string newRelativePath);

        /// <summary>
        /// Rename project and project file
        /// </summary>
        void RenameProjectFile(string newFileName, bool withProjectName = false);

        /// <summary>
        /// Save project
        /// </summary>
        void Save();

        /// <summary>
        /// Add or Update Master Upload id
        /// </summary>
        /// <param name="masterUrl"></param>
        /// <param name="masterUploadId"></param>
        void AddOrUpdateMasterUploadId(string masterUrl, int? masterUploadId);

        /// <summary>
        /// Get upload id by key
        /// </summary>
        /// <param name="masterUrl"></param>
        /// <returns></returns>
        int? GetMasterUploadId(string masterUrl);

        /// <summary>
        /// Project master upload ids
        /// </summary>
        List<ProjectMaterUploadId> ProjectMaterUploadIds { get; set; }

        /// <summary>
        /// main.cs additional local namespaces
        /// </summary>
        ObservableCollection<string> ProjectNamespaces { get; }
    }

    /// <summary>
    /// A file inside a project. IsMain marks the single main script chosen through SetMainScript.
    /// </summary>
    public interface IRobotizationProjectFile
    {
        /// <summary>
        /// Represent project file path
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Represent project main script file flag
        /// </summary>
        bool IsMain { get; }
    }

    /// <summary>
    /// Links a master server URL to the upload id for this project. The id is nullable because a
    /// project may never have been uploaded there.
    /// </summary>
    public interface IRobotizationProjectMaterUploadId
    {
        int? MasterUploadId { get; set; }

        string Url { get; set; }
    }
}
