using System.Collections.Immutable;

namespace VALVINOR.Master.Templates
{
    /// <summary>
    /// Represent common versions info about template
    /// </summary>
    public interface ITemplateInfo
    {
        /// <summary>
        /// Template unique identifier.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Template name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Template description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Default template version. 
        /// </summary>
        int ActiveVersionId { get; }

        /// <summary>
        /// Template versions info.
        /// </summary>
        ImmutableArray<ITemplateVersionInfo> TemplateVersions { get; }
    }
}
