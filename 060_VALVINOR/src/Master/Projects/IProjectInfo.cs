using System.Collections.Immutable;

namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// Represent common versions info about project
    /// </summary>
    public interface IProjectInfo
    {
        /// <summary>
        /// Project unique identifier.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Project name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Default project version. 
        /// </summary>
        int ActiveVersionId { get; }

        /// <summary>
        /// Project versions info.
        /// </summary>
        ImmutableArray<IProjectVersionInfo> ProjectVersions { get; }
    }
}
