using System.Runtime.Serialization;
using VALVINOR.Logic;

namespace VALVINOR.Core
{
    /// <summary>
    /// A named argument whose value is a C# expression, evaluated by the engine before the step
    /// runs.
    /// </summary>
    [DataContract]
    public class ArgumentItem : IScriptExpression
    {
        [DataMember]
        public string ArgumentName { get; set; }

        [DataMember]
        public string Expression { get; set; }

        /// <summary> Type name shown to the user (and given to an AI function definition). </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }
    }
}
