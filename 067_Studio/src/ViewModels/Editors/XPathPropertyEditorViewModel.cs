using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using ReactiveUI;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.XPath;
using VALVINOR.XPath.Errors;
using VisualProvider;

namespace Studio.ViewModels.Editors
{
	/// <summary>What the element picker is opened with: the step's visual provider and the property's selector options.</summary>
	public record VisualSelectorParams(IVisualProvider Provider, ElementSelectorOptions SelectorOptions);

	/// <summary>
	/// The XPath of a UI-element property, edited node by node. Choose/repair picks the element with the step's visual
	/// provider; check finds and highlights the elements the XPath matches; the screenshot is a picked screen region.
	/// </summary>
	public class XPathPropertyEditorViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly PropertyEditorScreenViewModel _screen;
		private readonly VisualProviderConverterAttribute? _converter;
		private bool _isVisualTreeVisible;
		private XPathAttribute? _selectedAttribute;
		private VisualElementTreeBrowserViewModel? _visualElementTreeBrowser;
		private readonly System.Reactive.Subjects.Subject<int?> _checkedElementsCount = new();
		private readonly System.Reactive.Subjects.Subject<bool> _changed = new();

		public XPathPropertyEditorViewModel(PropertyEditorScreenViewModel screen, XPathSettings settings)
		{
			_screen = screen;
			XPathSettings = settings;
			_converter = screen.StepPropertyValue.Property?.PropertyInfo?.GetCustomAttribute<VisualProviderConverterAttribute>();
			var hasSelection = Observable.FromEventPattern(SelectedNodes, nameof(SelectedNodes.CollectionChanged)).Select(_ => SelectedNodes.Count).StartWith(0);
			var oneNode = hasSelection.Select(c => c == 1);
			settings.PropertyChanged += (_, _) => MarkChanged();

			ChooseElement = ReactiveCommand.CreateFromObservable(() => PickElement());
			RepairElement = ReactiveCommand.CreateFromObservable(() => PickElement());
			CheckElements = ReactiveCommand.CreateFromObservable(() => Check().TakeUntil(CancelCheckElements));
			CancelCheckElements = ReactiveCommand.Create(() => { }, CheckElements.IsExecuting);
			TakeElementScreenShot = ReactiveCommand.CreateFromObservable(() => SelectScreenRegion.Handle(Unit.Default)
				.Where(region => region is { Width: > 0, Height: > 0 })
				.Do(region =>
				{
					XPathSettings.SetScreenShotBase64(Capture(region!.Value));
					MarkChanged();
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default));
			AddNode = ReactiveCommand.Create(() =>
			{
				XPathSettings.AddNode(new XPathNode { Name = "*" });
				MarkChanged();
			});
			RemoveNode = ReactiveCommand.Create(() =>
			{
				foreach (var node in SelectedNodes.ToList())
					XPathSettings.Nodes.Remove(node);
				MarkChanged();
			}, hasSelection.Select(c => c > 0));
			MoveUp = ReactiveCommand.Create(() => Move(-1), oneNode);
			MoveDown = ReactiveCommand.Create(() => Move(1), oneNode);
			SwitchEnableXPathNote = ReactiveCommand.Create(() =>
			{
				foreach (var node in SelectedNodes)
					node.IsEnabled = !node.IsEnabled;
				MarkChanged();
			}, hasSelection.Select(c => c > 0));
			AddAttribute = ReactiveCommand.Create(() =>
			{
				SelectedNodes[0].Attributes.Add(new XPathAttribute("Name"));
				MarkChanged();
			}, oneNode);
			RemoveAttribute = ReactiveCommand.Create(() =>
			{
				SelectedNodes[0].Attributes.Remove(SelectedAttribute!);
				MarkChanged();
			}, this.WhenAnyValue(x => x.SelectedAttribute).CombineLatest(oneNode, (a, one) => a != null && one));
		}

		public string UrlPathSegment => "xpath";

		public IScreen HostScreen => _screen;

		public XPathSettings XPathSettings { get; }

		/// <summary>Fires true on every edit (the screen's dirty mark).</summary>
		public IObservable<bool> Changed => _changed;

		public ObservableCollection<XPathNode> SelectedNodes { get; } = new();

		public XPathAttribute? SelectedAttribute
		{
			get => _selectedAttribute;
			set => this.RaiseAndSetIfChanged(ref _selectedAttribute, value);
		}

		/// <summary>The parents of the last picked element (available after a pick).</summary>
		public VisualElementTreeBrowserViewModel? VisualElementTreeBrowser
		{
			get => _visualElementTreeBrowser;
			private set
			{
				this.RaiseAndSetIfChanged(ref _visualElementTreeBrowser, value);
				this.RaisePropertyChanged(nameof(IsVisualTreeAvailable));
			}
		}

		public bool IsVisualTreeAvailable => VisualElementTreeBrowser != null;

		public bool IsVisualTreeVisible
		{
			get => _isVisualTreeVisible;
			set => this.RaiseAndSetIfChanged(ref _isVisualTreeVisible, value);
		}

		/// <summary>How many elements the last check found (null: not checked).</summary>
		public IObservable<int?> CheckedElementsCount => _checkedElementsCount.StartWith((int?)null);

		public ReactiveCommand<Unit, Unit> ChooseElement { get; }

		public ReactiveCommand<Unit, Unit> RepairElement { get; }

		public ReactiveCommand<Unit, Unit> CheckElements { get; }

		public ReactiveCommand<Unit, Unit> CancelCheckElements { get; }

		public ReactiveCommand<Unit, Unit> TakeElementScreenShot { get; }

		public ReactiveCommand<Unit, Unit> AddNode { get; }

		public ReactiveCommand<Unit, Unit> RemoveNode { get; }

		public ReactiveCommand<Unit, Unit> MoveUp { get; }

		public ReactiveCommand<Unit, Unit> MoveDown { get; }

		public ReactiveCommand<Unit, Unit> SwitchEnableXPathNote { get; }

		public ReactiveCommand<Unit, Unit> AddAttribute { get; }

		public ReactiveCommand<Unit, Unit> RemoveAttribute { get; }

		public Interaction<VisualSelectorParams, VisualElementData> SelectVisualElement { get; } = new();

		public Interaction<HighlightOptions, Unit> HighlightElements { get; } = new();

		public Interaction<ReadOnlyCollection<XPathAttributeError>, Unit> ShowAnalyzeError { get; } = new();

		public Interaction<ExpressionArgumentsEditorViewModel, bool?> ShowExpressionArgumentsEditor { get; } = new();

		public Interaction<Unit, Rectangle?> SelectScreenRegion { get; } = new();

		public Interaction<Unit, bool> ConfirmSwitchEditor { get; } = new();

		/// <summary>The step's visual provider, as the property's VisualProviderConverter names it.</summary>
		private IVisualProvider Provider()
		{
			var converter = (IPropertyValueConverter)Activator.CreateInstance(_converter!.Value)!;
			var provider = converter.Convert(_screen.Step.PropertyValues);
			return provider as IVisualProvider ?? (IVisualProvider)Activator.CreateInstance((Type)provider)!;
		}

		private IObservable<Unit> PickElement()
		{
			var provider = Provider();
			return SelectVisualElement.Handle(new VisualSelectorParams(provider, _converter!.SelectorOptions))
				.Where(data => data != null)
				.Do(data =>
				{
					var picked = provider.ConvertElementDataToXPath(data);
					XPathSettings.Nodes.Clear();
					foreach (var node in picked.Nodes)
						XPathSettings.AddNode(node);
					if (picked.ScreenShotBase64 != null)
						XPathSettings.SetScreenShotBase64(picked.ScreenShotBase64);
					VisualElementTreeBrowser = new VisualElementTreeBrowserViewModel(picked.Nodes);
					MarkChanged();
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default);
		}

		/// <summary>Attribute errors are shown first; otherwise the elements the XPath finds are counted and highlighted.</summary>
		private IObservable<Unit> Check()
		{
			var errors = XPathSettings.CheckAttributeErrors(_screen.ScriptContext);
			if (errors.Count > 0)
				return ShowAnalyzeError.Handle(errors);
			if (Provider() is not IVisualProviderXPath finder)
				throw new NotSupportedException(_converter!.Value.Name);
			return Observable.FromAsync(ct => finder.GetElementsByXPathAsync(XPathSettings.XPath, ct))
				.Do(elements => _checkedElementsCount.OnNext(elements.Count))
				.SelectMany(elements => HighlightElements.Handle(new HighlightOptions(elements, 2000)));
		}

		private void Move(int offset)
		{
			var index = XPathSettings.Nodes.IndexOf(SelectedNodes[0]);
			var target = index + offset;
			if (index < 0 || target < 0 || target >= XPathSettings.Nodes.Count)
				return;
			XPathSettings.Nodes.Move(index, target);
			MarkChanged();
		}

		private void MarkChanged() => _changed.OnNext(true);

		private static string Capture(Rectangle region)
		{
			using var bitmap = new Bitmap(region.Width, region.Height);
			using (var graphics = Graphics.FromImage(bitmap))
				graphics.CopyFromScreen(region.Location, Point.Empty, region.Size);
			using var stream = new MemoryStream();
			bitmap.Save(stream, ImageFormat.Png);
			return Convert.ToBase64String(stream.ToArray());
		}

		/// <summary>The elements a check found and how long to highlight them.</summary>
		public class HighlightOptions
		{
			public HighlightOptions(IEnumerable<IVisualElement> elements, int highlightDurationMilliseconds)
			{
				Elements = elements;
				HighlightDurationMilliseconds = highlightDurationMilliseconds;
			}

			public IEnumerable<IVisualElement> Elements { get; }

			public int HighlightDurationMilliseconds { get; }
		}
	}

	/// <summary>The node path of the last picked element, shown beside the XPath editor.</summary>
	public class VisualElementTreeBrowserViewModel : ReactiveObject
	{
		public VisualElementTreeBrowserViewModel(IEnumerable<XPathNode> path) => Path = path.ToList();

		public IReadOnlyList<XPathNode> Path { get; }
	}
}
