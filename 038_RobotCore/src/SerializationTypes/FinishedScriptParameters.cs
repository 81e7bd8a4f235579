namespace Robot.Core.SerializationTypes
{
    using System.Collections.Generic;

    /// <summary> The final variables of a run, sent as JSON after "------End_params". </summary>
    public class FinishedScriptParameters
    {
        public List<ComplexTaskParameters> ScriptParameters { get; set; } = new List<ComplexTaskParameters>();
    }

    public class ComplexTaskParameters
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }
    }
}
