using System.Collections.Immutable;
using Core.Master.Projects;
using Newtonsoft.Json;
using Runner.Core.Contacts.Tasks;
using VALVINOR.Master.Projects;

namespace Runner.Core.Models
{
    /// <summary>A project as the Master lists it (JSON of the Master's project API).</summary>
    public class ProjectInfo : IProjectInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ActiveVersionId { get; set; }

        [JsonProperty(ItemConverterType = typeof(ConcreteConverter<ProjectVersionInfo>))]
        public ImmutableArray<IProjectVersionInfo> ProjectVersions { get; set; } = ImmutableArray<IProjectVersionInfo>.Empty;
    }

    public class ProjectVersionInfo : IProjectVersionInfo
    {
        public int Id { get; set; }
        public Version Version { get; set; }
        public int FileSize { get; set; }
        public bool IsActual { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string ModifiedBy { get; set; }
    }

    /// <summary>A downloaded project file.</summary>
    public class ProjectFileInfo : IProjectFileInfo
    {
        public string Name { get; set; }
        public byte[] CompressedContent { get; set; }
    }

    /// <summary>One row of the Master projects window.</summary>
    public class ProjectInfoItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ActualVersion { get; set; }
        public string ActualVersionDate { get; set; }
    }

    /// <summary>A project downloaded from a Master, ready to become a Master task contact.</summary>
    public class MasterTaskInfo
    {
        public DateTime DownloadDateTime { get; set; }
        public string ActualVersion { get; set; }
        public Guid MasterConnectionContactId { get; set; }
        public string MasterConnectionName { get; set; }
        public string ProjectName { get; set; }
        public string ProjectId { get; set; }
        public byte[] Project { get; set; }
    }

    /// <summary>What the Master projects window did to a Master task contact.</summary>
    public class MasterProjectFinalInfo
    {
        public bool Edited { get; set; }
        public string LastDownloadedVersion { get; set; }
        public DateTime LastDownloadTime { get; set; }
        public MasterTaskContact MasterTaskContact { get; set; }
    }
}
