using System.Runtime.Serialization;
using VALVINOR.Enums;
using VALVINOR.Logic.Params;

namespace VALVINOR.Logic
{
    /// <summary>
    /// An input parameter of a script; RunnerType tells the Runner how to offer it to the user.
    /// </summary>
    [DataContract]
    public class Parameter : Variable
    {
        private ScriptParameterType _runnerType;

        [DataMember]
        public ScriptParameterType RunnerType
        {
            get => _runnerType;
            set
            {
                if (_runnerType == value)
                    return;

                _runnerType = value;
                RaisePropertyChanged("RunnerType");
            }
        }
    }
}
