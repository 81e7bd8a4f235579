using System.Runtime.Serialization;

namespace VALVINOR.Logic
{
    [DataContract]
    public class ProjectMaterUploadId : IRobotizationProjectMaterUploadId
    {
        [DataMember]
        public int? MasterUploadId { get; set; }

        [DataMember]
        public string Url { get; set; }
    }
}
