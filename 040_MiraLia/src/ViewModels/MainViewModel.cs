/*
 * Drives the converter's main window: picking a workflow file, parsing it, converting the result
 * into a chosen folder, opening the log folder and switching the interface language. Pipelines
 * built in the constructor chain these steps: each path the picker returns becomes FilePath, each
 * non-empty FilePath runs the parse, and a non-null ParsingResult enables conversion. Dialogs go
 * through Interaction objects, so the view must register handlers before the commands run.
 * Language changes skip the value present when subscribed, so the initial selection is never
 * saved.
 */
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Reactive;
using System.Reactive.Linq;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser;
using WWFConverter.UIPathParser.ParsingResult;
using WWFConverter.UIPathParser.ParsingResult.Impl;
using NLog;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using MiraLia.Settings;
using ILogger = NLog.ILogger;
using Language = MiraLia.Settings.Language;

namespace MiraLia.ViewModels
{
    public class MainViewModel : ReactiveObject
    {
        /// <summary>
        /// The language picked in the window is written into this object, which is then saved.
        /// </summary>
        private readonly IConverterApplicationSettings _applicationSettings;

        private ObservableAsPropertyHelper<string> _filePathHelper;
        /// <summary>
        /// This is null until the picker first returns a path, because the helper starts with no
        /// value.
        /// </summary>
        public string FilePath => _filePathHelper?.Value;

        private string _errorText;
        [Reactive]
        public string ErrorText
        {
            get => _errorText;
            set => this.RaiseAndSetIfChanged(ref _errorText, value);
        }

        private ObservableAsPropertyHelper<bool> _errorIsVisibleHelper;
        /// <summary>
        /// This reads false before the helper exists.
        /// </summary>
        public bool ErrorIsVisible => _errorIsVisibleHelper?.Value ?? false;

        private bool _addComments;
        [Reactive]
        public bool AddComments
        {
            get => _addComments;
            set => this.RaiseAndSetIfChanged(ref _addComments, value);
        }

        private bool _addCommentStep;
        [Reactive]
        public bool AddCommentStep
        {
            get => _addCommentStep;
            set => this.RaiseAndSetIfChanged(ref _addCommentStep, value);
        }

        private ILogger _logger;
        /// <summary>
        /// A later pick counts as a change only when it differs from this starting value, not from
        /// the previous pick.
        /// </summary>
        private readonly Language _initialLanguage;
        private readonly string _version;
        private readonly bool _isLogging;

        private readonly AbstractParsingResult _parsingResult;
        /// <summary>
        /// This holds the latest parse result. A failed parse yields null, which disables
        /// ConvertProject.
        /// </summary>
        private ObservableAsPropertyHelper<AbstractParsingResult> _parsingResultHelper;
        public AbstractParsingResult ParsingResult => _parsingResultHelper?.Value;

        public ReadOnlyCollection<LanguageViewModel> LanguageViewModels { get; }

        private LanguageViewModel _selectedLanguageViewModel;
        [Reactive]
        public LanguageViewModel SelectedLanguageViewModel
        {
            get => _selectedLanguageViewModel;
            set => this.RaiseAndSetIfChanged(ref _selectedLanguageViewModel, value);
        }

        public ReactiveCommand<Unit, string> SelectFile { get; }

        public ReactiveCommand<Unit, AbstractParsingResult> ParseProjectScript { get; }

        public ReactiveCommand<Unit, Unit> ConvertProject { get; }

        public ReactiveCommand<Unit, Unit> OpenLogFolder { get; }

        public Interaction<Unit, string> ShowFilePickerInteraction { get; }

        public Interaction<Unit, string> GetPathInteraction { get; }

        public Interaction<Unit, Unit> ShowProjectConversionSuccess { get; }

        /// <summary>
        /// Raised when a saved language differs from the starting one, so the view can tell the
        /// user.
        /// </summary>
        public Interaction<Unit, Unit> NotifyAboutLanguageChangeInteraction { get; }

        public MainViewModel(IConverterApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            // Captured before any selection so that later picks can be compared with it.
            _initialLanguage = applicationSettings.Language;
            _logger = LogManager.GetCurrentClassLogger();

            ShowFilePickerInteraction = new Interaction<Unit, string>();
            GetPathInteraction = new Interaction<Unit, string>();
            ShowProjectConversionSuccess = new Interaction<Unit, Unit>();
            NotifyAboutLanguageChangeInteraction = new Interaction<Unit, Unit>();

            // Enum.GetValues orders by value, so Russian (25) comes first and PortugueseBrazil
            // (1046) last.
            LanguageViewModels = Enum.GetValues<Language>().Select(l => new LanguageViewModel(l)).ToList().AsReadOnly();
            // FirstOrDefault leaves the selection null when no entry matches the stored language.
            SelectedLanguageViewModel = LanguageViewModels.FirstOrDefault(LanguageIsCurrent);

            // A picked file becomes the path, and every new path is parsed at once.
            SelectFile = ReactiveCommand.CreateFromObservable(ShowFilePickerImpl);
            // When the picker is canceled, nothing is emitted, so the previous path stays.
            _filePathHelper = SelectFile.ToProperty(this, vm => vm.FilePath);

            ParseProjectScript = ReactiveCommand.CreateFromTask(ParseProjectCommandImplAsync);
            _parsingResultHelper = ParseProjectScript.ToProperty(this, vm => vm.ParsingResult);
            // The initial null FilePath and empty paths are filtered out, so the parser never
            // receives them.
            this.WhenAnyValue(vm => vm.FilePath)
                .Where(path => !string.IsNullOrEmpty(path))
                .Select(_ => Unit.Default)
                .InvokeCommand(ParseProjectScript);

            // Conversion can run only while ParsingResult is non-null.
            ConvertProject = ReactiveCommand.CreateFromTask(
                ConvertProjectCommandImplAsync,
                this.WhenAnyValue(vm => vm.ParsingResult).Select(result => result != null));

            OpenLogFolder = ReactiveCommand.Create(() =>
            {
                // The folder is created before it is opened, so it exists even on a first run.
                Directory.CreateDirectory(App.AppDataConverterPath);
                VALVINOR.Engine.Helper.ProcessHelper.StartAndDispose(App.AppDataConverterPath);
            });

            _errorIsVisibleHelper = this.WhenAnyValue(vm => vm.ErrorText)
                .Select(text => !string.IsNullOrEmpty(text))
                .ToProperty(this, vm => vm.ErrorIsVisible);

            // A language picked in the window is stored and saved; the user is told once it differs
            // from the language the program started with.
            this.WhenAnyValue(vm => vm.SelectedLanguageViewModel)
                .Skip(1)
                .WhereNotNull()
                .Do(UpdateLanguageSetting)
                .SelectMany(vm => SaveLanguage(vm).Select(_ => vm))
                .Where(LanguageWasChanged)
                .SelectMany(_ => NotifyAboutLanguageChangeInteraction.Handle(Unit.Default))
                .Subscribe();
        }

        /// <summary>
        /// Clears the previous error and parses FilePath with C# expressions. On failure it writes
        /// a localized message with the exception text and the app data folder, then returns null.
        /// </summary>
        private async Task<AbstractParsingResult> ParseProjectCommandImplAsync()
        {
            ErrorText = string.Empty;
            try
            {
                // AddCommentStep is read when the parse starts.
                var uiPathParsingSettings = new UIPathParsingSettings(_logger, UIPathConverter.UIPathStructure.Enums.ExpressionLanguage.CSharp, AddCommentStep);
                var result = await UIPathParser.ParseFromFileAsync(FilePath, uiPathParsingSettings);
                return result;
            }
            catch (Exception e)
            {
                ErrorText = string.Format(Properties.Resources.MainVIeModel_ParseProjectCommandImplAsyncError, e.Message, App.AppDataConverterPath);
            }
            
            return null;

        }

        /// <summary>
        /// Asks the view for an output folder. A null or empty answer ends the command silently.
        /// </summary>
        private async Task ConvertProjectCommandImplAsync()
        {
            ErrorText = "";

            var path = await GetPathInteraction.Handle(Unit.Default);
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    // A project result gets a subfolder named after the project. Any other result
                    // converts straight into the chosen folder.
                    if (ParsingResult is ProjectParsingResult pr)
                    {
                        var projectName = pr.ProjectName;

                        // Every invalid file name character becomes an underscore, so "A|B" turns into
                        // "A_B" and the combined path stays legal.
                        foreach (var invalidPathChar in Path.GetInvalidFileNameChars())
                        {
                            projectName = projectName.Replace(invalidPathChar, '_');
                        }
                        // A name made only of dots would refer to a current or parent folder, so
                        // ".." becomes "__". An empty name stays empty, and Path.Combine then
                        // returns the chosen folder itself.
                        if (projectName.Trim('.').Length == 0)
                        {
                            projectName = projectName.Replace('.', '_');
                        }
                        path = Path.Combine(path, projectName);
                    }
                    var converterSettings = new ConverterSettings(ParsingResult, _logger, AddComments, AddCommentStep);
                    // Conversion runs on the thread pool. The success dialog is shown only after
                    // it finishes, and an exception from either step lands in ErrorText.
                    await Task.Run(() => EVVIVIOConverter.ConvertInDirectory(path, converterSettings));
                    await ShowProjectConversionSuccess.Handle(Unit.Default);
                }
                catch (Exception e)
                {
                    ErrorText = string.Format(Properties.Resources.MainVIeModel_ConvertProjectCommandImplAsyncError1, e.Message, App.AppDataConverterPath);
                }
            }
        }

        private bool LanguageIsCurrent(LanguageViewModel viewModel) =>
            viewModel.Language == _applicationSettings.Language;

        /// <summary>
        /// A null picker result means cancel and is filtered out, so SelectFile emits nothing.
        /// </summary>
        private IObservable<string> ShowFilePickerImpl() =>
            ShowFilePickerInteraction
                .Handle(Unit.Default)
                .WhereNotNull();

        private void UpdateLanguageSetting(LanguageViewModel viewModel) =>
            _applicationSettings.Language = viewModel.Language;

        /// <summary>
        /// Saves the whole settings object, which by then holds the language stored by the
        /// preceding Do step.
        /// </summary>
        private IObservable<Unit> SaveLanguage(LanguageViewModel viewModel) =>
            Observable.FromAsync(_applicationSettings.SaveAsync);

        /// <summary>
        /// Returning to the starting language raises no notification, because the comparison is
        /// against _initialLanguage.
        /// </summary>
        private bool LanguageWasChanged(LanguageViewModel viewModel) =>
            viewModel.Language != _initialLanguage;
    }
}
