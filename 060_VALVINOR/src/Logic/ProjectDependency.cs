using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A package the project needs: a NuGet package (no MasterUrl) or a file uploaded to Master.
    /// </summary>
    [DataContract]
    public class ProjectDependency
    {
        /// <summary> Package id; for a Master upload, the file id. </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string FileName { get; set; }

        /// <summary> Base64 SHA-256 of the package file. </summary>
        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public string MasterUrl { get; set; }

        [DataMember]
        public List<ProjectDependency> Dependencies { get; set; }
    }
}
