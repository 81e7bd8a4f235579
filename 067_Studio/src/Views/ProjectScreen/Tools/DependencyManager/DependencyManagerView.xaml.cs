/*
 * Presents a dependency list in a window and keeps it in step with a DependencyManagerViewModel.
 * Every binding and interaction handler is created inside WhenActivated and added to that
 * activation's CompositeDisposable, so they end when the window deactivates. The selected
 * dependency drives the detail text and the version combo box. A change of the combo box's items
 * selects the first version. The view model calls back through four interactions: two show message
 * boxes, one of them returning the user's yes/no answer, and two reset the UI selection on the UI
 * thread. A per-row remove click passes the clicked element's Tag to the view model.
 */
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.LocalizationUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Linq;
using UI.Windows;

#nullable disable
namespace Studio.Views.ProjectScreen.Tools.DependencyManager
{
  public partial class DependencyManagerView : ReactiveWindow<DependencyManagerViewModel>
  {
    public DependencyManagerView()
    {
      // The bindings below refer to named controls built by the XAML, so this call has to run
      // before any of them are created.
      this.InitializeComponent();
      this.WhenActivated(d =>
      {
        // The list box shows the view model's ObservableCollection directly, so items added to or
        // removed from it show up without rebinding.
        this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, ObservableCollection<DependencyManagerModel>, IEnumerable>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, ObservableCollection<DependencyManagerModel>>>) (vm => vm.Dependencies), (Expression<Func<DependencyManagerView, IEnumerable>>) (v => v.DependenciesListBox.ItemsSource)).DisposeWith<IReactiveBinding<DependencyManagerView, IEnumerable>>(d);
        // Selection bindings are set up in a helper that receives the same disposable, so they
        // share this activation's lifetime.
        this.InitializeSelectDependency(d);
        // Two-way: the combo box's items are the selected dependency's Versions strings, so the
        // SelectedItem object holds the version string that is written back to SelectedVersion.
        this.Bind<DependencyManagerViewModel, DependencyManagerView, string, object>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, string>>) (vm => vm.SelectedVersion), (Expression<Func<DependencyManagerView, object>>) (v => v.cmbVersionSelected.SelectedItem)).DisposeWith<IReactiveBinding<DependencyManagerView, (object, bool)>>(d);
        this.Bind<DependencyManagerViewModel, DependencyManagerView, string, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, string>>) (vm => vm.StatusText), (Expression<Func<DependencyManagerView, string>>) (v => v.tbStatusText.Text)).DisposeWith<IReactiveBinding<DependencyManagerView, (object, bool)>>(d);
        // Through BindCommand, a button runs its command when clicked and is enabled according to
        // that command's CanExecute.
        this.BindCommand<DependencyManagerView, DependencyManagerViewModel, ReactiveCommand<Unit, Unit>, Button>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, ReactiveCommand<Unit, Unit>>>) (vm => vm.DownloadDependencyFromMaster), (Expression<Func<DependencyManagerView, Button>>) (v => v.btnDownload)).DisposeWith<IReactiveBinding<DependencyManagerView, ReactiveCommand<Unit, Unit>>>(d);
        this.BindCommand<DependencyManagerView, DependencyManagerViewModel, ReactiveCommand<Unit, Unit>, Button>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, ReactiveCommand<Unit, Unit>>>) (vm => vm.UpdateDependencyListFromMaster), (Expression<Func<DependencyManagerView, Button>>) (v => v.btnUpdate)).DisposeWith<IReactiveBinding<DependencyManagerView, ReactiveCommand<Unit, Unit>>>(d);
        this.BindInteraction<DependencyManagerViewModel, DependencyManagerView, Unit, Unit, Unit>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, IInteraction<Unit, Unit>>>) (vm => vm.UpdateSelectIndex), new Func<IInteractionContext<Unit, Unit>, IObservable<Unit>>(this.SelectIndexVersionComboboxHandler)).DisposeWith<IDisposable>(d);
        this.BindInteraction<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, Unit, Unit>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, IInteraction<DependencyManagerModel, Unit>>>) (vm => vm.RefreshSelectInteraction), new Func<IInteractionContext<DependencyManagerModel, Unit>, IObservable<Unit>>(this.RefreshSelectHandler)).DisposeWith<IDisposable>(d);
        // The view model receives true only when the user answers Yes to the duplicate-install
        // question.
        this.BindInteraction<DependencyManagerViewModel, DependencyManagerView, Unit, bool, Unit>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, IInteraction<Unit, bool>>>) (vm => vm.ErrorDuplicateInstallInteraction), new Func<IInteractionContext<Unit, bool>, IObservable<Unit>>(this.ErrorDuplicateInstallHandler)).DisposeWith<IDisposable>(d);
        this.BindInteraction<DependencyManagerViewModel, DependencyManagerView, Unit, Unit, Unit>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, IInteraction<Unit, Unit>>>) (vm => vm.ErrorMaterStorageInteraction), new Func<IInteractionContext<Unit, Unit>, IObservable<Unit>>(this.ErrorMaterStorageHandler)).DisposeWith<IDisposable>(d);
        // Each time a new non-null version list is assigned, the first entry is preselected. For
        // example, choosing a dependency with versions "2.0" and "1.0" selects "2.0", and the
        // binding above then pushes it to SelectedVersion.
        this.WhenAnyValue<DependencyManagerView, IEnumerable>(x => x.cmbVersionSelected.ItemsSource).WhereNotNull<IEnumerable>().Subscribe<IEnumerable>(x => cmbVersionSelected.SelectedIndex = 0);
      });
      // The title comes from a localized resource and is set once, outside activation.
      this.Title = UIElements.Controls_ProjectTree_DependencyManagerButton;
    }

    /// <summary>
    /// Uses six bindings that all track SelectedDependency. The two-way one links the list's
    /// selection to the view model. The one-way ones copy fields into text blocks and versions into
    /// the combo box. A null selection becomes an empty string or an empty list, so the detail
    /// controls clear instead of keeping old values.
    /// </summary>
    private void InitializeSelectDependency(CompositeDisposable d)
    {
      // Clicking a row sets SelectedDependency, and assigning SelectedDependency in the view model
      // highlights the matching row.
      this.Bind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, object>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, object>>) (v => v.DependenciesListBox.SelectedItem)).DisposeWith<IReactiveBinding<DependencyManagerView, (object, bool)>>(d);
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, string>>) (v => v.tbNameSelected.Text), value => value == null ? string.Empty : value.Name).DisposeWith<IReactiveBinding<DependencyManagerView, string>>(d);
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, string>>) (v => v.tbDescrSelected.Text), value => value == null ? string.Empty : value.Description).DisposeWith<IReactiveBinding<DependencyManagerView, string>>(d);
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, string>>) (v => v.tbAuthorSelected.Text), value => value == null ? string.Empty : value.Author).DisposeWith<IReactiveBinding<DependencyManagerView, string>>(d);
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, string>>) (v => v.tbCurrentVersionSelected.Text), value => value == null ? string.Empty : value.CurrentVersion).DisposeWith<IReactiveBinding<DependencyManagerView, string>>(d);
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, string>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, string>>) (v => v.tbCompanySelected.Text), value => value == null ? string.Empty : value.Company).DisposeWith<IReactiveBinding<DependencyManagerView, string>>(d);
      // A null selection produces a fresh empty List<string>, which is not null, so the
      // ItemsSource subscription in the constructor still fires for it.
      this.OneWayBind<DependencyManagerViewModel, DependencyManagerView, DependencyManagerModel, IEnumerable>(this.ViewModel, (Expression<Func<DependencyManagerViewModel, DependencyManagerModel>>) (vm => vm.SelectedDependency), (Expression<Func<DependencyManagerView, IEnumerable>>) (v => v.cmbVersionSelected.ItemsSource), value => value == null ? new List<string>() : value.Versions).DisposeWith<IReactiveBinding<DependencyManagerView, IEnumerable>>(d);
    }

    /// <summary>
    /// Tells the user the dependency was not found, using a single OK button. The output is set
    /// synchronously before returning, so an empty observable is enough to complete the
    /// interaction.
    /// </summary>
    private IObservable<Unit> ErrorMaterStorageHandler(
      IInteractionContext<Unit, Unit> context)
    {
      MessageBoxes.Show(this, UIElements.DependencyManager_Dependency_NotFound_Message, UIElements.DependencyManager_Dependency_NotFound_Title, MessageBoxButton.OK);
      context.SetOutput(Unit.Default);
      return Observable.Empty<Unit>();
    }

    /// <summary>
    /// The output is set while the modal box is open, so the view model gets the answer as soon as
    /// the box closes.
    /// </summary>
    private IObservable<Unit> ErrorDuplicateInstallHandler(
      IInteractionContext<Unit, bool> context)
    {
      context.SetOutput(MessageBoxes.Show(this, UIElements.DependencyManager_Dependency_AlreadyInstall_Message, UIElements.DependencyManager_Dependency_AlreadyInstall_Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
      return Observable.Empty<Unit>();
    }

    /// <summary>
    /// Runs on RxApp.MainThreadScheduler because WPF controls may only be changed on the UI thread.
    /// The output is set after the index change, so the view model resumes only once the first
    /// version is selected.
    /// </summary>
    private IObservable<Unit> SelectIndexVersionComboboxHandler(
      IInteractionContext<Unit, Unit> context)
    {
      return Observable.Start(() =>
      {
        this.cmbVersionSelected.SelectedIndex = 0;
        context.SetOutput(Unit.Default);
      }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// The selection is cleared and then set again to the given model. Assigning the same item
    /// twice in a row would not raise a selection change, so clearing first forces the bindings to
    /// re-read the model's fields. As a side effect, the view model's SelectedDependency briefly
    /// becomes null.
    /// </summary>
    private IObservable<Unit> RefreshSelectHandler(
      IInteractionContext<DependencyManagerModel, Unit> context)
    {
      return Observable.Start(() =>
      {
        this.DependenciesListBox.SelectedItem = null;
        this.DependenciesListBox.SelectedItem = context.Input;
        context.SetOutput(Unit.Default);
      }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// The sender must be a FrameworkElement whose Tag holds the dependency identifier. A different
    /// sender type fails the cast, and a null Tag throws on ToString.
    /// </summary>
    private void Remove_Dependency_Click(object sender, RoutedEventArgs e)
    {
      this.ViewModel.RemoveDependencyImpl(((FrameworkElement) sender).Tag.ToString());
    }
  }
}
