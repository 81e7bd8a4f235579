using System.Runtime.Serialization;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A file of a project; Path is relative to the project folder.
    /// </summary>
    [DataContract]
    public class RobotizationProjectFile : IRobotizationProjectFile
    {
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool IsMain { get; set; }
    }
}
