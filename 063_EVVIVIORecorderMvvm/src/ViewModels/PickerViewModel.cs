using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Recorder;
using VALVINOR.XPath;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

/// <summary>
/// The picker window's state: pick an element, edit its path, check it by highlighting, reduce it, then save or cancel.
/// </summary>
public sealed class PickerViewModel : ActivatableViewModel, IPickerOrRecorderViewModel
{
	private static readonly TimeSpan _highlightDuration = TimeSpan.FromSeconds(3);

	private readonly IElementPickerFactory _elementPickerFactory;
	private readonly IRecorderApplicationOptions _applicationOptions;

	public PickerViewModel(IElementPickerFactory elementPickerFactory, IRecorderApplicationOptions applicationOptions)
	{
		_elementPickerFactory = elementPickerFactory;
		_applicationOptions = applicationOptions;
		ElementInformationViewModel = new ElementInformationViewModel();
		PickerMode = applicationOptions.StartupRecorderPickerMode;
		ReverseXPathNodes = applicationOptions.ReverseXPathNodes;

		var xPathSettings = this.WhenAnyValue(x => x.ElementInformationViewModel.XPathSettings);
		var hasXPath = xPathSettings.Select(settings => settings is not null);

		// The nodes are shown last-first while ReverseXPathNodes is set.
		xPathSettings
			.CombineLatest(this.WhenAnyValue(x => x.ReverseXPathNodes), (settings, reverse) =>
			{
				var nodes = settings?.Nodes.Select(node => new XPathNodeViewModel(node, _applicationOptions)).ToList() ?? [];
				if (reverse)
					nodes.Reverse();
				return (IReadOnlyList<XPathNodeViewModel>)nodes;
			})
			.ToPropertyEx(this, x => x.XPathNodes, initialValue: [], deferSubscription: false);

		PickElementCommand = ReactiveCommand.CreateFromTask(CommandToPickElementAsync);
		HighlightCurrentElementCommand = ReactiveCommand.CreateFromTask(CommandToHighlightAsync, hasXPath);
		ReduceXPathCommand = ReactiveCommand.CreateFromTask(CommandToReduceXPathAsync, hasXPath);
		CompleteCommand = ReactiveCommand.Create(() => { IsConfirmed = true; }, hasXPath);

		// A command's failure is shown until the next command starts.
		Observable.Merge(PickElementCommand.ThrownExceptions, HighlightCurrentElementCommand.ThrownExceptions, ReduceXPathCommand.ThrownExceptions)
			.Select(exception => exception.Message)
			.Merge(Observable.Merge(PickElementCommand.IsExecuting, HighlightCurrentElementCommand.IsExecuting, ReduceXPathCommand.IsExecuting)
				.Where(isExecuting => isExecuting)
				.Select(_ => (string?)null))
			.ToPropertyEx(this, x => x.ErrorText);

		// The node view models have no view of their own, so they are active while shown here.
		this.WhenActivated(d =>
		{
			var shownNodes = new SerialDisposable().DisposeWith(d);
			this.WhenAnyValue(x => x.XPathNodes)
				.Subscribe(nodes => shownNodes.Disposable = new CompositeDisposable(nodes.Select(node => node.Activator.Activate())))
				.DisposeWith(d);
		});
	}

	[Reactive]
	public ElementInformationViewModel ElementInformationViewModel { get; set; }

	[Reactive]
	public RecorderOrPickerMode PickerMode { get; set; }

	[Reactive]
	public bool ReverseXPathNodes { get; set; }

	[ObservableAsProperty]
	public IReadOnlyList<XPathNodeViewModel> XPathNodes { get; }

	[ObservableAsProperty]
	public string? ErrorText { get; }

	/// <summary>
	/// Set by CompleteCommand; a window closed any other way leaves it false.
	/// </summary>
	public bool IsConfirmed { get; private set; }

	public ReactiveCommand<Unit, ElementInformation> PickElementCommand { get; }
	public ReactiveCommand<Unit, int> HighlightCurrentElementCommand { get; }
	public ReactiveCommand<Unit, Unit> ReduceXPathCommand { get; }
	public ReactiveCommand<Unit, Unit> CompleteCommand { get; }

	private IElementPicker CreateElementPicker() => _elementPickerFactory.Create(PickerMode);

	private async Task<ElementInformation> CommandToPickElementAsync(CancellationToken cancellationToken)
	{
		var information = await CreateElementPicker().PickElementAsync(new ElementPickOptions(), cancellationToken);
		ElementInformationViewModel.XPathSettings = information.XPathSettings;
		return information;
	}

	private async Task<int> CommandToHighlightAsync(CancellationToken cancellationToken)
	{
		var settings = ElementInformationViewModel.XPathSettings!;
		var result = await CreateElementPicker().HighlightElementsAsync(settings.XPath, _highlightDuration, cancellationToken);
		if (result.ScreenshotBase64 is not null)
			settings.SetScreenShotBase64(result.ScreenshotBase64);
		return result.ElementCount;
	}

	/// <summary>
	/// Turns off every node but the last enabled one whose removal still finds the same number of elements.
	/// </summary>
	private async Task CommandToReduceXPathAsync(CancellationToken cancellationToken)
	{
		var settings = ElementInformationViewModel.XPathSettings!;
		var picker = CreateElementPicker();
		var count = await picker.CountMatchingElementsAsync(settings.XPath, cancellationToken);
		var lastNode = settings.Nodes.LastOrDefault(node => node.IsEnabled);

		foreach (var node in settings.Nodes.Where(node => node.IsEnabled && node != lastNode).ToList())
		{
			node.IsEnabled = false;
			if (await picker.CountMatchingElementsAsync(settings.XPath, cancellationToken) != count)
				node.IsEnabled = true;
		}
	}
}
