using System;

namespace VALVINOR.Master.Templates
{
    /// <summary>
    /// Metadata for one template version.
    /// </summary>
    public interface ITemplateVersionInfo
    {
        /// <summary>
        /// Template version unique identifier.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Template version.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// File size (bytes).
        /// </summary>
        int FileSize { get; }

        /// <summary>
        /// Defines that template file is actual.
        /// </summary>
        bool IsActual { get; }

        /// <summary>
        /// File name
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// Description
        /// </summary>
        string Description { get; }
    }
}
