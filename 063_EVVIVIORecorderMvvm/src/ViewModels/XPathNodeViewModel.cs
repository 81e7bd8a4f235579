/*
 * Wraps an XPath node: its Attributes collection becomes attribute view models, sorted with
 * enabled ones first, bound to SortedAttributes. XPath comes from a replayed observable. Both
 * pipelines run only once activated, when the replay is connected and the change set subscribed.
 */
using VALVINOR.XPath;
using DynamicData;
using DynamicData.Binding;
using EVVIVIO.Recorder.Options;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed class XPathNodeViewModel : ActivatableViewModel
{
	private readonly XPathNode _xPathNode;
	private readonly IRecorderApplicationOptions _applicationOptions;
	private readonly ReadOnlyObservableCollection<XPathAttributeViewModel> _attributes;

	[ObservableAsProperty] public string? XPath { get; }

	public XPathNodeViewModel(XPathNode xPathNode, IRecorderApplicationOptions applicationOptions)
	{
		_xPathNode = xPathNode;
		_applicationOptions = applicationOptions;

		var attributesChangeSet = _xPathNode.WhenAnyValue(x => x.Attributes)
				.Select(attributes => attributes.AsObservableChangeSet())
				.Switch()
				.Transform(attribute => new XPathAttributeViewModel(attribute, _applicationOptions))
				.Sort(
					SortExpressionComparer<XPathAttributeViewModel>.Descending(a => a.IsEnabled),
					SortOptions.None)
				.Bind(out _attributes, 25);

		// Replay(1) lets the XPath property subscribe now, receive values only after Connect, and
		// still get the latest one.
		IConnectableObservable<string> xpathObservable =
			_xPathNode.WhenAnyValue(x => x.XPath)
				.Replay(1);

		xpathObservable.ToPropertyEx(this, x => x.XPath);

		this.WhenActivated(d =>
		{
			xpathObservable.Connect()
				.DisposeWith(d);

			attributesChangeSet
				.Subscribe()
				.DisposeWith(d);
		});
	}

	public ReadOnlyObservableCollection<XPathAttributeViewModel> SortedAttributes => _attributes;

	public string Name => _xPathNode.Name;

	/// <summary>
	/// Raised here by hand, since nothing forwards the node's own change notification for
	/// IsEnabled.
	/// </summary>
	public bool IsEnabled { get => _xPathNode.IsEnabled; set { _xPathNode.IsEnabled = value; this.RaisePropertyChanged(); } }
}
