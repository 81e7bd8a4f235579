using System;

namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// Version metadata for a project.
    /// </summary>
    public interface IProjectVersionInfo
    {
        /// <summary>
        /// Project version unique identifier.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Project version.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// File size (bytes).
        /// </summary>
        int FileSize { get; }

        /// <summary>
        /// Defines that project file is actual.
        /// </summary>
        bool IsActual { get; }

        /// <summary>
        /// Project creation date.
        /// </summary>
        DateTime? CreatedOn { get; }

        /// <summary>
        /// Creator.
        /// </summary>
        string CreatedBy { get; }
        
        /// <summary>
        /// Project modification date.
        /// </summary>
        DateTime? ModifiedOn { get; }

        /// <summary>
        /// Modifier.
        /// </summary>
        string ModifiedBy { get; }
    }
}
