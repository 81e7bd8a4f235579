using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace UI.ViewModels.TypeBrowser;

/// <summary>
/// Picks namespaces from a list, filtered by name; OK asks the view for the selected ones.
/// </summary>
public class NamespaceBrowserViewModel : ReactiveObject
{
    private readonly IReadOnlyList<string> _allNamespaces;

    public NamespaceBrowserViewModel(IEnumerable<string> namespaces)
    {
        _allNamespaces = namespaces.Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n).ToList();
        Namespaces = _allNamespaces;

        this.WhenAnyValue(x => x.SearchQuery)
            .Subscribe(query => Namespaces = string.IsNullOrWhiteSpace(query)
                ? _allNamespaces
                : _allNamespaces.Where(n => n.Contains(query.Trim(), StringComparison.OrdinalIgnoreCase)).ToList());

        GetSelectedInteraction = new Interaction<Unit, Unit>();
        OkCommand = ReactiveCommand.CreateFromObservable(() => GetSelectedInteraction.Handle(Unit.Default));
    }

    [Reactive] public IReadOnlyList<string> Namespaces { get; private set; }

    [Reactive] public string? SearchQuery { get; set; }

    public string[] SelectedNamespaces { get; set; } = Array.Empty<string>();

    public Interaction<Unit, Unit> GetSelectedInteraction { get; }

    public ReactiveCommand<Unit, Unit> OkCommand { get; }
}
