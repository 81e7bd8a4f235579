using Newtonsoft.Json;
using ReactiveUI;
using VALVINOR.Enums;
using VALVINOR.Logic;

namespace Runner.Core.Models.Parameters
{
    /// <summary>
    /// One parameter of a robot script as the Runner shows and stores it. Opt-out: ReactiveObject's
    /// [DataContract] would otherwise leave every property out of parameters.json.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ScriptParameter : ReactiveObject
    {
        private string _value;
        private string _subValue;

        public Parameter Parameter { get; set; }
        public string ScriptFilePath { get; set; }
        public ScriptParameterType Flags { get; set; }
        public string Name { get; set; }
        /// <summary>The name shown to the user: the script's description of the parameter, else its name.</summary>
        public string NameUI => string.IsNullOrWhiteSpace(Parameter?.Description) ? Name : Parameter.Description;
        /// <summary>The value as a C# expression.</summary>
        public string Value
        {
            get => _value;
            set
            {
                this.RaiseAndSetIfChanged(ref _value, value);
                this.RaisePropertyChanged(nameof(ValueJson));
            }
        }
        /// <summary>A second part of the value (the time of a date parameter).</summary>
        public string SubValue { get => _subValue; set => this.RaiseAndSetIfChanged(ref _subValue, value); }
        /// <summary>The value as it goes into the robot's JSON parameter string: the parameters window's box, kept in <see cref="Value"/>.</summary>
        [JsonIgnore]
        public string ValueJson { get => Value; set => Value = value; }
    }

    /// <summary>
    /// The parameters of one project (one named set).
    /// </summary>
    public class ProjectParameters
    {
        public string NameSet { get; set; }
        public List<ScriptParameter> ScriptParameters { get; set; } = new();
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        [JsonIgnore]
        public bool HasParameters => ScriptParameters is { Count: > 0 };
        /// <summary>The parameters window opens before a run.</summary>
        public bool IsStartup { get; set; }
    }

    /// <summary>
    /// The parameter sets stored beside a contact: the default set and named ones.
    /// </summary>
    public class CollectionParameters
    {
        public ProjectParameters DefaultParametersCollection { get; set; }
        public List<ProjectParameters> Collections { get; set; } = new();

        public void AddDefaultCollection(ProjectParameters projectParameters) => DefaultParametersCollection = projectParameters;

        public void UpdateDefaultCollection(ProjectParameters projectParameters) => DefaultParametersCollection = projectParameters;
    }
}
