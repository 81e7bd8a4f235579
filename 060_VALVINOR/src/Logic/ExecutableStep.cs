using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Enums;

namespace VALVINOR.Logic
{
    /// <summary>
    /// A script step that runs an activity. Only the activity's full name is saved; the activity
    /// instance is created again from <see cref="ActivityManager.List"/> when the step is read.
    /// </summary>
    [DataContract(IsReference = true)]
    public partial class ExecutableStep : AbstractStep
    {
        [DataMember]
        private string _activityFullName;

        private Activity _activity;
        private List<StepOption> _stepOptions;
        private bool _enableStatus = true;
        private ExceptionHandlingMode _exceptionHandlingMode;
        private string _text;
        private int _retryCount;
        private int? _timeout;
        private AutoCloseMode _autoCloseMode;

        public ExecutableStep(Activity activity)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            _activityFullName = activity.GetType().FullName;

            foreach (var property in Properties)
            {
                PropertyValues.Add(BuildDefalultStepPropertyValue(property));
            }

            if (ParametersOptions.Count > 0)
            {
                SelectedOptionId = activity.DefaultOptionIndex;
            }

            ResetPropertyValueVisibility();

            // Fixed branches (If → IfTrue/IfFalse, TryCatch → Try/Catch/Finally …) are created with
            // the step, whether or not the user may add children.
            if (activity.Childs.Length > 0)
            {
                UnSafeAdd(activity.Childs.Select(t => StepFactory.Create(t)).ToArray(), false);
            }
        }

        /// <summary>
        /// The activity run by this step; after reading a script it is created on first use.
        /// </summary>
        public Activity Activity => _activity ??= ResolveActivity();

        public Type ActivityType => Activity?.GetType();

        [DataMember]
        public bool EnableStatus
        {
            get => _enableStatus;
            set { if (_enableStatus == value) return; _enableStatus = value; RaisePropertyChanged(nameof(EnableStatus)); }
        }

        /// <summary>
        /// Enabled itself and not inside a disabled step.
        /// </summary>
        public bool IsEffectivelyEnabled => EnableStatus && (Parent as ExecutableStep)?.IsEffectivelyEnabled != false;

        [DataMember]
        public ExceptionHandlingMode ExceptionHandlingMode
        {
            get => _exceptionHandlingMode;
            set { if (_exceptionHandlingMode == value) return; _exceptionHandlingMode = value; RaisePropertyChanged(nameof(ExceptionHandlingMode)); }
        }

        /// <summary> How often a failing step is retried when <see cref="ExceptionHandlingMode"/> is Retry. </summary>
        [DataMember]
        public int RetryCount
        {
            get => _retryCount;
            set { if (_retryCount == value) return; _retryCount = value; RaisePropertyChanged(nameof(RetryCount)); }
        }

        /// <summary> Time limit of the step in seconds; null means none. </summary>
        [DataMember]
        public int? Timeout
        {
            get => _timeout;
            set { if (_timeout == value) return; _timeout = value; RaisePropertyChanged(nameof(Timeout)); }
        }

        [DataMember]
        public AutoCloseMode AutoCloseMode
        {
            get => _autoCloseMode;
            set { if (_autoCloseMode == value) return; _autoCloseMode = value; RaisePropertyChanged(nameof(AutoCloseMode)); }
        }

        /// <summary> The user's caption for the step. </summary>
        [DataMember]
        public string Text
        {
            get => _text;
            set { if (string.Equals(_text, value)) return; _text = value; RaisePropertyChanged(nameof(Text)); }
        }

        public override IReadOnlyList<Property> Properties => Activity?.Properties ?? Array.Empty<Property>();

        public override List<string> ParametersOptions => Activity?.OptionList.ToList() ?? new List<string>();

        public override List<StepOption> StepOptions => _stepOptions ??= ParametersOptions
            .Select((name, i) => new StepOption(i, name, i < Activity.OptionsDescriptions.Count ? Activity.OptionsDescriptions[i] : string.Empty))
            .ToList();

        public override string Title => Activity?.ScreenName;

        public override Uri Icon => Activity?.Icon ?? base.Icon;

        public override byte[] ImageData => Activity?.ImageData;

        /// <summary>
        /// The activity's representation with each {PropertyName} replaced by that property's
        /// current value.
        /// </summary>
        public override string Representation
        {
            get
            {
                var text = Activity?.GetRepresentation(SelectedOptionId) ?? string.Empty;
                foreach (var value in PropertyValues)
                {
                    text = text.Replace("{" + value.PropertyName + "}", value.ValueRepresentation);
                }

                return text;
            }
        }

        public override bool IsLoop => Activity?.IsLoop ?? false;

        public override bool IsManager => Activity?.IsManager ?? false;

        public override bool IsTryCatch => Activity is TryCatch;

        public override bool CanHasChilds => Activity?.CanHasChilds ?? false;

        public override bool IsGptAssisted => Activity?.IsGptAssisted ?? false;

        public override bool HaveObjectsToClose => Activity?.HaveObjectsToClose ?? false;

        public override bool IsDisplayedAsTree => Activity?.IsDisplayedAsTree ?? false;

        public bool AllowsExceptionHandling => Activity?.AllowsExceptionHandling ?? false;

        public override ReadOnlyCollection<Type> AllowedChildren => Activity?.AllowedChildren;

        public override ReadOnlyCollection<Type> AllowedParents => Activity?.AllowedParents;

        public override ReadOnlyCollection<Type> AllowedPrecedingSiblings => Activity?.AllowedPrecedingSiblings;

        public override ReadOnlyCollection<Type> AllowedSubsequentSiblings => Activity?.AllowedSubsequentSiblings;

        /// <summary> Fixed branches (activities not for the user) stay with their parent. </summary>
        public override bool CanBeDeleted => !(Activity?.NotForUser ?? false);

        public override bool IsDragable => CanBeDeleted;

        public override string GoToTargetId => PropertyValues.FirstOrDefault(x => x.Property?.IsGoToTargetSelector == true)?.Value as string;

        public override void SetSettingValue(string settingName, object value, bool globalEvent = true)
        {
            var property = GetType().GetProperty(settingName) ?? throw new ArgumentException(settingName, nameof(settingName));
            property.SetValue(this, value);
        }

        private Activity ResolveActivity()
        {
            var type = ActivityManager.List.Find(x => x.GetType().FullName == _activityFullName)?.GetType();
            if (type == null)
            {
                throw new SerializationException(_activityFullName);
            }

            return (Activity)Activator.CreateInstance(type);
        }
    }
}
