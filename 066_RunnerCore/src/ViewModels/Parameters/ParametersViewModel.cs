/*
 * Edits a contact's script parameters: it loads them through the parameter service, fills in
 * missing names and values from each parameter's definition, shows them in Parameters, validates
 * every edit, and writes the edited values back. UpdateParametersAsync must run first, since it
 * stores the contact that RestoreDefaultAsync and SaveParameters need; until then both return at
 * once. Each item in the collection is subscribed to, so any property change revalidates the whole
 * list and sets IsErrorParameter and ErrorParameterMessage from the first invalid parameter.
 * Saving and restoring each reload the project from the service rather than reuse the loaded copy.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive;
using VALVINOR.Core;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Contacts;
using Runner.Core.Localization;
using Runner.Core.Models.Parameters;
using Runner.Core.Services;

namespace Runner.Core.ViewModels.Parameters
{
    public class ParametersViewModel : ViewModelBase
    {
        private const int MinimalLengthString = 2;
        private readonly IParameterService _parameterService;
        private IContact? _contact;

        public ParametersViewModel(IParameterService parameterService)
        {
            _parameterService = parameterService;
            Parameters = new ObservableCollection<ScriptParameter>();
            Parameters.CollectionChanged += Parameters_CollectionChanged;
            SaveParametersCommand = ReactiveCommand.CreateFromTask<ICollection<ScriptParameter>>(SaveParameters);
            RestoreDefaultCommand = ReactiveCommand.CreateFromTask(RestoreDefaultAsync);
        }

        [Reactive]
        public bool IsStartup { get; set; }

        public ObservableCollection<ScriptParameter> Parameters { get; set; }

        [Reactive]
        public bool IsErrorParameter { get; set; }

        [Reactive]
        public string? ErrorParameterMessage { get; set; }

        public ReactiveCommand<ICollection<ScriptParameter>, Unit> SaveParametersCommand { get; }
        public ReactiveCommand<Unit, Unit> RestoreDefaultCommand { get; }

        /// <summary>
        /// Returns early when contact is null or the service yields no parameters, leaving
        /// Parameters and IsStartup as they were; the contact is stored before the load, so an
        /// empty load still changes the contact that saving and restoring use.
        /// </summary>
        public async Task UpdateParametersAsync(IContact contact, bool autoSave = false)
        {
            if (contact == null)
            {
                return;
            }

            _contact = contact;

            ProjectParameters? parametersProject = await _parameterService.LoadParametersAsync(_contact.Paths?.ContactPath);
            if (parametersProject == null || !parametersProject.HasParameters)
            {
                return;
            }

            // Only gaps are filled: a Name or Value already set is kept, and a missing Value
            // becomes the default expression's text, or stays null when there is no default.
            foreach (ScriptParameter parameter in parametersProject.ScriptParameters)
            {
                parameter.Name ??= parameter.Parameter.Name;
                parameter.Value ??= parameter.Parameter.DefaultValueExpression?.ToString();
            }

            UpdateParameterList(parametersProject);
            IsStartup = parametersProject.IsStartup;
            // With autoSave the filled-in values are written straight back; SaveParameters reloads
            // the project and copies these values onto it by name.
            if (autoSave)
            {
                await SaveParameters(parametersProject.ScriptParameters);
            }
        }

        /// <summary>
        /// Handles only Add and Remove actions, hooking each added parameter's PropertyChanged to
        /// revalidation and unhooking removed ones.
        /// </summary>
        private void Parameters_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (ScriptParameter item in e.OldItems ?? new List<ScriptParameter>())
                {
                    item.PropertyChanged -= Parameter_PropertyChanged;
                }
            }
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (ScriptParameter item in e.NewItems ?? new List<ScriptParameter>())
                {
                    item.PropertyChanged += Parameter_PropertyChanged;
                }
            }
        }

        private void Parameter_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            (bool isError, string? errorMessage) = GetErrorParameters();
            IsErrorParameter = isError;
            ErrorParameterMessage = errorMessage!;
        }

        /// <summary>
        /// Runs every parameter in list order through the numeric, fractional and time checks,
        /// which only ever set an error and never clear one, and returns as soon as a parameter
        /// fails. Text and path parameters with an empty value are skipped and so never fail; with
        /// no failure the result is (false, null).
        /// </summary>
        private (bool Result, string? ErrorMessage) GetErrorParameters()
        {
            (bool Result, string? ErrorMessage) errorMessage = (false, null);
            foreach (ScriptParameter parameter in Parameters.ToList())
            {
                Type? type = parameter.Parameter.Type;
                if ((type == typeof(FilePath) || type == typeof(DirectoryPath) || type == typeof(string)) && string.IsNullOrEmpty(parameter.Value))
                {
                    continue;
                }

                errorMessage = CheckNumeric(errorMessage, parameter, type);
                errorMessage = CheckFractional(errorMessage, parameter, type);
                errorMessage = CheckTime(errorMessage, parameter, type);

                if (errorMessage.Result)
                {
                    return errorMessage;
                }
            }

            return errorMessage;
        }

        private static (bool Result, string? ErrorMessage) CheckTime(
            (bool Result, string? ErrorMessage) errorMessage,
            ScriptParameter parameter,
            Type? type)
        {
            // Only date parameters with a time part are checked. Underscores become zeros before
            // parsing with the invariant "c" TimeSpan format, so "12:3_:00" is read as "12:30:00"
            // and passes, while "25:00:00" fails because hours must be below 24.
            if (type == typeof(DateTime) && !string.IsNullOrEmpty(parameter.SubValue))
            {
                if (parameter.SubValue != null && !TimeSpan.TryParseExact(
                    parameter.SubValue.Replace("_", "0"),
                    "c",
                    CultureInfo.InvariantCulture,
                    out _))
                {
                    errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
                }
            }

            return errorMessage;
        }

        private static (bool Result, string? ErrorMessage) CheckPlus(
            (bool Result, string? ErrorMessage) errorMessage,
            ScriptParameter parameter)
        {
            // Any plus sign fails the value even where the parser accepts it: "+5" parses as an
            // int but is still reported here. Callers only reach this with a non-empty value.
            if (parameter.Value!.Contains('+'))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            return errorMessage;
        }

        private static (bool Result, string? ErrorMessage) CheckFractional(
            (bool Result, string? ErrorMessage) errorMessage,
            ScriptParameter parameter,
            Type? type)
        {
            // Empty values are left alone here; for a date parameter this leaves only the time
            // check to run.
            if (string.IsNullOrEmpty(parameter.Value))
            {
                return errorMessage;
            }

            // A value that fails the parse for its type gets the message naming the parameter; at
            // most one of these type tests can match.
            if (type == typeof(float) && !TryParse<float>(parameter.Value, float.TryParse))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            if (type == typeof(double) && !TryParse<double>(parameter.Value, double.TryParse))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            if (type == typeof(decimal) && !TryParse<decimal>(parameter.Value, decimal.TryParse))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            // The plus check runs only when the value is still valid and the type is not text, a
            // path or a date.
            if (type != typeof(string) && type != typeof(FilePath) && type != typeof(DirectoryPath) && type != typeof(DateTime) && !errorMessage.Result)
            {
                errorMessage = CheckPlus(errorMessage, parameter);
            }

            return errorMessage;
        }

        private static (bool Result, string? ErrorMessage) CheckNumeric(
            (bool Result, string? ErrorMessage) errorMessage,
            ScriptParameter parameter,
            Type? type)
        {
            if (string.IsNullOrEmpty(parameter.Value))
            {
                return errorMessage;
            }

            // Surrounding double quotes are trimmed first, so a value stored with quotes around
            // true still parses as a boolean.
            if (type == typeof(bool) && !bool.TryParse(parameter.Value?.Trim('"')!, out bool _))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            // Integers use the default parse rules, so "12.0" or "1 000" fails here.
            if (type == typeof(int) && !int.TryParse(parameter.Value!, out int _))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            if (type == typeof(long) && !long.TryParse(parameter.Value!, out long _))
            {
                errorMessage = (true, string.Format(Resources.ParameterWindow_ErrorParameterMessage, parameter.Name!));
            }

            // The plus check is skipped once a parse has failed, so the message already set stays.
            if (type != typeof(string) && type != typeof(FilePath) && type != typeof(DirectoryPath) && type != typeof(DateTime) && !errorMessage.Result)
            {
                errorMessage = CheckPlus(errorMessage, parameter);
            }

            return errorMessage;
        }

        /// <summary>
        /// Rejects empty values and any containing a comma before parsing, so "1,5" fails;
        /// otherwise it parses with NumberStyles.Any under the invariant culture, where "1.5" and
        /// "-2e3" succeed.
        /// </summary>
        private static bool TryParse<T>(string? value, TryParseHandler<T> handler) where T : struct
        {
            if (string.IsNullOrEmpty(value) || value.Contains(','))
            {
                return false;
            }
            else if (handler(value, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the shown list to each parameter's defaults from a freshly loaded project and
        /// clears the error state. Nothing is saved here; the values reach storage only through
        /// SaveParametersCommand.
        /// </summary>
        private async Task RestoreDefaultAsync()
        {
            if (_contact == null)
            {
                return;
            }
            ProjectParameters? parametersProject = await _parameterService.LoadParametersAsync(_contact.Paths?.ContactPath);
            if (parametersProject == null || !parametersProject.HasParameters)
            {
                return;
            }

            foreach (ScriptParameter parameter in parametersProject.ScriptParameters)
            {
                if (parameter == null || parameter.Parameter == null)
                {
                    continue;
                }

                // A date default is evaluated by the service, with the expression text
                // "DateTime.MinValue" used when there is no default. The result is split into a
                // round-trip "o" string for Value and the time of day for SubValue, such as
                // "00:00:00" for midnight.
                if (parameter.Parameter.Type == typeof(DateTime))
                {
                    parameter.Name = parameter.Parameter.Name;
                    DateTime date = await _parameterService.GetDateTimeFromExpressionAsync(
                        parameter.Parameter.DefaultValueExpression?.ToString() ?? "DateTime.MinValue");
                    parameter.Value = date.ToString("o");
                    parameter.SubValue = date.TimeOfDay.ToString();
                }
                else
                {
                    parameter.Name = parameter.Parameter.Name;
                    // Other types take the default expression's text, or an empty string when
                    // there is none, so Value is never null after a restore.
                    parameter.Value = parameter.Parameter.DefaultValueExpression?.ToString() ?? string.Empty;
                }
            }

            this.UpdateParameterList(parametersProject);

            this.IsErrorParameter = false;
            this.ErrorParameterMessage = string.Empty;
        }

        /// <summary>
        /// Replaces the whole list; parameters flagged Capture are left out and so are never shown
        /// or validated here.
        /// </summary>
        private void UpdateParameterList(ProjectParameters parametersProject)
        {
            this.Parameters.Clear();
            this.Parameters.AddRange(parametersProject.ScriptParameters.Where(x => x.Flags != VALVINOR.Enums.ScriptParameterType.Capture));
        }

        /// <summary>
        /// Copies edited values onto a freshly loaded project, matching an edit to a stored
        /// parameter when the edit's Name equals the stored definition's name. A stored parameter
        /// with no matching edit has its Value and SubValue set to null, unless its Value was
        /// already null.
        /// </summary>
        private async Task SaveParameters(ICollection<ScriptParameter> scriptParameters)
        {
            if (_contact == null)
            {
                return;
            }
            ProjectParameters? parametersProject = await _parameterService.LoadParametersAsync(_contact.Paths?.ContactPath);
            if (parametersProject == null || !parametersProject.HasParameters)
            {
                return;
            }

            string? newValue;
            string? newValueTime;
            foreach (ScriptParameter parameter in parametersProject.ScriptParameters)
            {
                parameter.Name ??= parameter.Parameter.Name;
                newValue = scriptParameters.FirstOrDefault(x => x.Name == parameter.Parameter.Name)?.Value;
                newValueTime = scriptParameters.FirstOrDefault(x => x.Name == parameter.Parameter.Name)?.SubValue;
                // Skipped only when there is no new value and nothing stored; an empty edit over a
                // stored value clears it.
                if (string.IsNullOrEmpty(newValue) && parameter.Value is null)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(newValueTime))
                {
                    // Underscores in the time part become zeros, as in CheckTime, so "08:_5:00" is
                    // saved as "08:05:00".
                    newValueTime = newValueTime.Replace("_", "0");
                }

                parameter.Value = newValue;
                parameter.SubValue = newValueTime;
                // For generic parameter types the definition's Value is set too. Its Type is
                // captured before that assignment and written back after, so the definition keeps
                // the same type.
                if (parameter.Parameter.Type.IsGenericType)
                {
                    Type localParamType = parameter.Parameter.Type;
                    parameter.Parameter.Value = newValue;
                    parameter.Parameter.Type = localParamType;
                }
            }

            // The startup flag is written with every save, then the whole project is handed to the
            // service for the contact's path.
            parametersProject.IsStartup = IsStartup;
            await _parameterService.SaveParametersAsync(_contact.Paths?.ContactPath, parametersProject);
        }

        /// <summary>
        /// Matches the float, double and decimal TryParse overloads that take a style and a
        /// culture, so TryParse&lt;T&gt; can run any of them.
        /// </summary>
        private delegate bool TryParseHandler<T>(string value, NumberStyles numberStyle, CultureInfo culture, out T result);
    }
}
