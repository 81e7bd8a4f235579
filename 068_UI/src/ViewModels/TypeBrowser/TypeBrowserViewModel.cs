using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace UI.ViewModels.TypeBrowser;

/// <summary>
/// Picks a .NET type from a list, filtered by name. A generic type definition is closed by picking
/// a type for each of its parameters in a nested browser.
/// </summary>
public class TypeBrowserViewModel : ReactiveObject
{
    private readonly IReadOnlyList<Type> _allTypes;

    public TypeBrowserViewModel(IEnumerable<Type> types)
    {
        _allTypes = types.Where(t => t is not null).Distinct().OrderBy(t => t.Name).ThenBy(t => t.Namespace).ToList();
        Types = _allTypes;

        this.WhenAnyValue(x => x.SearchQuery)
            .Subscribe(query => Types = string.IsNullOrWhiteSpace(query)
                ? _allTypes
                : _allTypes.Where(t => (t.FullName ?? t.Name).Contains(query.Trim(), StringComparison.OrdinalIgnoreCase)).ToList());

        this.WhenAnyValue(x => x.SelectedType)
            .Subscribe(type =>
            {
                IsGenericTypeDefinition = type?.IsGenericTypeDefinition == true;
                GenericTypes = IsGenericTypeDefinition
                    ? type!.GetGenericArguments().Select(a => new TypeBrowserViewModel(_allTypes) { GenericParameterName = a.Name }).ToList()
                    : Array.Empty<TypeBrowserViewModel>();
            });

        ShowGenericTypeBrowser = new Interaction<TypeBrowserViewModel, Unit>();

        // A cancelled choice of a generic argument yields nothing, so the dialog stays open.
        CreateType = ReactiveCommand.CreateFromObservable(
            () => Observable.FromAsync(CreateTypeAsync).Where(t => t is not null).Select(t => t!),
            this.WhenAnyValue(x => x.SelectedType).Select(t => t is not null));
    }

    [Reactive] public IReadOnlyList<Type> Types { get; private set; }

    [Reactive] public Type? SelectedType { get; set; }

    [Reactive] public string? SearchQuery { get; set; }

    [Reactive] public IReadOnlyList<TypeBrowserViewModel> GenericTypes { get; private set; } = Array.Empty<TypeBrowserViewModel>();

    [Reactive] public bool IsGenericTypeDefinition { get; private set; }

    /// <summary>
    /// The name of the generic parameter this browser picks a type for; null for the top browser.
    /// </summary>
    public string? GenericParameterName { get; init; }

    public Type? CreatedType { get; private set; }

    public ReactiveCommand<Unit, Type> CreateType { get; }

    public Interaction<TypeBrowserViewModel, Unit> ShowGenericTypeBrowser { get; }

    public override string ToString() => $"{GenericParameterName}: {CreatedType?.Name}";

    private async Task<Type?> CreateTypeAsync()
    {
        var type = SelectedType!;

        if (type.IsGenericTypeDefinition)
        {
            foreach (var argument in GenericTypes.Where(g => g.CreatedType is null))
            {
                await ShowGenericTypeBrowser.Handle(argument);

                if (argument.CreatedType is null)
                {
                    return null;
                }
            }

            type = type.MakeGenericType(GenericTypes.Select(g => g.CreatedType!).ToArray());
        }

        CreatedType = type;
        return type;
    }
}
