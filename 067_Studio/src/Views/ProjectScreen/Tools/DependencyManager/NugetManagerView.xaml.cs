/*
 * Hosts a ReactiveUI window for searching, inspecting, installing, updating and removing packages.
 * The view model drives all of it. When the window is activated, the constructor binds view model
 * properties to controls and view model commands to buttons. It also registers handlers that
 * answer the view model's interactions with message boxes, a license confirmation dialog and
 * version selection in the version combo box. Code-behind handlers open license links in the
 * shell, request the next page when the package list is scrolled to the bottom, and run the search
 * or installed command when the mode combo box changes.
 */
using Microsoft.Extensions.DependencyInjection;
using NuGet.Protocol.Core.Types;
using Studio.Extensions;
using Studio.Models.DTO;
using Studio.Services.Models;
using Studio.Services.Services.PackageServices;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UI.Windows;
using ReactiveUI;
using UI.Controls.Images;
using UI.Windows.Alerts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Runtime.CompilerServices;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager;

/// <summary>
/// Interaction logic for NugetManagerView.xaml
/// </summary>
public partial class NugetManagerView : ReactiveWindow<NugetManagerViewModel>
{
	public NugetManagerView()
	{
		InitializeComponent();
		// Each binding is added to d, so it lasts only while the window is active and is disposed
		// when it deactivates.
		this.WhenActivated(d =>
		{
			this.OneWayBind(ViewModel, vm => vm.NugetManagerModels, v => v.NugetList.ItemsSource).DisposeWith(d);
			this.Bind(ViewModel, vm => vm.Search, v => v.SearchTextBox.Text).DisposeWith(d);
			this.Bind(ViewModel, vm => vm.SelectedNugetModel, v => v.NugetList.SelectedItem).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.ShowLinkLicense, v => v.tbLink.Visibility).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.IsSelectedPackageInstalled, v => v.grInstalled.Visibility).DisposeWith(d);
			BindSelectedDependency(d);
			// This comes after BindSelectedDependency, which has already bound
			// cmbVersions.ItemsSource to the available versions.
			this.Bind(ViewModel, vm => vm.SelectedVersion, v => v.cmbVersions.SelectedItem).DisposeWith(d);
			// The mode combo box is disabled while a load is running.
			this.OneWayBind(ViewModel, vm => vm.IsLoading, v => v.cmbSelect.IsEnabled, x => !x).DisposeWith(d);
			// Maps the boolean to one of the two combo box items: true selects cmbSelectInstall
			// and false selects cmbSelectSearch.
			this.OneWayBind(ViewModel, vm => vm.InstalledMode, v => v.cmbSelect.SelectedItem, isInstalledMode => isInstalledMode ? cmbSelectInstall : cmbSelectSearch).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.CanInstallPackage, v => v.btnInstall.Visibility).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.CanUpdatePackage, v => v.btnUpdate.Visibility).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.IsLoading, v => v.busyIndicator.Visibility, x => x ? Visibility.Visible : Visibility.Collapsed).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.LoadingMessage, v => v.busyIndicator.busyIndicatorTextBlock.Text).DisposeWith(d);
			this.OneWayBind(ViewModel, vm => vm.CanRetrySearch, v => v.btnRetrySearch.Visibility).DisposeWith(d);
			this.BindInteraction(ViewModel, vm => vm.ShowErrorInteraction, ShowErrorHandler).DisposeWith(d);
			this.BindInteraction(ViewModel, vm => vm.ConfirmLicensesInteraction, ShowConfirmLicenseWindowHandler).DisposeWith(d);
			this.BindInteraction(ViewModel, vm => vm.SelectVersionInteraction, SelectVersionIndexHandler).DisposeWith(d);
			this.BindInteraction(ViewModel, vm => vm.ErrorDuplicateInstallInteraction, ErrorDuplicateInstallHandler).DisposeWith(d);
			this.BindInteraction(ViewModel, vm => vm.SetSearchFocusInteraction, SetSearchFocusHandler).DisposeWith(d);
			this.BindCommand(ViewModel, vm => vm.DownloadPackage, v => v.btnInstall).DisposeWith(d);
			// Install and update run the same DownloadPackage command; CanInstallPackage and
			// CanUpdatePackage decide which of the two buttons is visible.
			this.BindCommand(ViewModel, vm => vm.DownloadPackage, v => v.btnUpdate).DisposeWith(d);
			this.BindCommand(ViewModel, vm => vm.RemovePackage, v => v.btnRemovePackage).DisposeWith(d);
			this.BindCommand(ViewModel, vm => vm.RetrySearch, v => v.btnRetrySearch).DisposeWith(d);
		});

		Title = LocalizationUI.UIElements.NugetManagerWindow_Title;
	}

	private void BindSelectedDependency(CompositeDisposable d)
	{
		this.OneWayBind(ViewModel, vm => vm.Title, v => v.tbTitle.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.Description, v => v.tbDescription.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.CurrentVersion, v => v.tbVersion.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.Authors, v => v.tbAuthors.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.License, v => v.tbLicense.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.ProjectUrl, v => v.tbUrl.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.Tags, v => v.tbTags.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.Versions, v => v.cmbVersions.ItemsSource).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.PackageDependencies, v => v.DependenciesTree.ItemsSource).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.InstalledVersion, v => v.tbInstalledVersion.Text).DisposeWith(d);
		this.OneWayBind(ViewModel, vm => vm.LicenseUrl, v => v.linkLicense.NavigateUri).DisposeWith(d);
		// A null or empty ProjectUrl leaves NavigateUri null; any other string is passed to the
		// Uri constructor as it stands.
		this.OneWayBind(ViewModel, vm => vm.ProjectUrl, v => v.linkProject.NavigateUri, value => !string.IsNullOrEmpty(value) ? new Uri(value) : null).DisposeWith(d);
	}

	/// <summary>
	/// Only completes the interaction with Unit; the handler moves no focus itself.
	/// </summary>
	private IObservable<Unit> SetSearchFocusHandler(IInteractionContext<Unit, Unit> context)
	{
		context.SetOutput(Unit.Default);
		return Observable.Return(Unit.Default);
	}

	/// <summary>
	/// A Yes answer sets true, and any other result sets false. The output is set synchronously
	/// before the empty observable is returned.
	/// </summary>
	private IObservable<Unit> ErrorDuplicateInstallHandler(IInteractionContext<Unit, bool> context)
	{
		if (MessageBoxes.Show(this, LocalizationUI.UIElements.DependencyManager_Dependency_AlreadyInstall_Message, LocalizationUI.UIElements.DependencyManager_Dependency_AlreadyInstall_Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
		{
			context.SetOutput(true);
		}
		else
		{
			context.SetOutput(false);
		}

		return Observable.Empty<Unit>();
	}

	/// <summary>
	/// Shows the error on the window's dispatcher and sets the output after the box closes. Item2
	/// of the input tuple is passed before Item1.
	/// </summary>
	private IObservable<Unit> ShowErrorHandler(IInteractionContext<(string, string), Unit> context)
	{
		return Observable.StartAsync(async () =>
		{
			await this.Dispatcher.InvokeAsync(() =>
			{
				MessageBoxes.ShowError(this, MessageBoxButton.OK, context.Input.Item2, context.Input.Item1);
			});

			context.SetOutput(Unit.Default);
		}, RxApp.MainThreadScheduler);
	}

	/// <summary>
	/// ShowDialog blocks until the dialog closes, so IsConfirmed is read only after the user has
	/// answered.
	/// </summary>
	private IObservable<Unit> ShowConfirmLicenseWindowHandler(IInteractionContext<List<NugetLicenseConfirmModel>, bool> context)
	{
		return Observable.Start(() =>
		{
			var vm = new NugetLicenseConfirmViewModel
			{
				LicenseConfirmModels = context.Input
			};

			new NugetLicenseConfirmView { ViewModel = vm }.ShowDialog();

			context.SetOutput(vm.IsConfirmed);

		}, RxApp.MainThreadScheduler);
	}

	/// <summary>
	/// Selects the item whose OriginalVersion equals the input, falling back to index 0 when the
	/// input is empty or nothing matches. The output is the version at the chosen index. Example:
	/// items "2.0.0" and "1.5.0" with input "1.5.0" give index 1 and output "1.5.0"; input "3.0"
	/// gives index 0 and output "2.0.0".
	/// </summary>
	private IObservable<Unit> SelectVersionIndexHandler(IInteractionContext<string, string> context)
	{
		return Observable.Start(() =>
		{
			int newIndex = 0;

			if (string.IsNullOrEmpty(context.Input))
			{
				cmbVersions.SelectedIndex = newIndex;
			}
			else
			{
				for (int i = 0; i < cmbVersions.Items.Count; i++)
				{
					if (((VersionInfo)cmbVersions.Items[i]).Version.OriginalVersion == context.Input)
					{
						newIndex = i;
						break;
					}
				}

				cmbVersions.SelectedIndex = newIndex;
			}

			string selectedVersion = string.Empty;

			// With no items the output stays the empty string.
			if (cmbVersions != null && cmbVersions.Items != null && cmbVersions.Items.Count > 0)
			{
				// If the item isn't a VersionInfo, the as cast yields null and the output is null.
				selectedVersion = (cmbVersions.Items[newIndex] as VersionInfo)?.Version.OriginalVersion;
			}

			context.SetOutput(selectedVersion);

		}, RxApp.MainThreadScheduler);
	}

	private void linkLicense_RequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		// Ignores any URI that is missing, relative, or uses a scheme other than http or https.
		if (e.Uri is null || !e.Uri.IsAbsoluteUri || (e.Uri.Scheme != Uri.UriSchemeHttp && e.Uri.Scheme != Uri.UriSchemeHttps))
			return;

		// UseShellExecute hands the URL to the system's default handler instead of starting it as
		// an executable.
		Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
	}

	/// <summary>
	/// Searches the visual tree depth-first and returns the first ScrollViewer found, or null if
	/// there is none.
	/// </summary>
	static ScrollViewer? FindScrollViewer(DependencyObject? parent)
	{
		int count = VisualTreeHelper.GetChildrenCount(parent);
		for (int i = 0; i < count; i++)
		{
			var child = VisualTreeHelper.GetChild(parent, i);
			if (child is ScrollViewer scrollViewer)
				return scrollViewer;

			var result = FindScrollViewer(child);
			if (result != null)
				return result;
		}
		return null;
	}
	private void NugetList_ScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		ScrollViewer scrollviewer = FindScrollViewer(NugetList);
		// Exact equality means the list is scrolled to the bottom. When the content fits without
		// scrolling, both values are 0, so any scroll change requests a page. If no ScrollViewer
		// is found, the comparison with null is false.
		if (e.VerticalOffset == scrollviewer?.ScrollableHeight)
		{
			// Execute on a ReactiveCommand does nothing until it is subscribed, so Subscribe is
			// what starts the page load.
			ViewModel?.NextPage.Execute().Subscribe();
		}
	}

	/// <summary>
	/// An async void event handler; it awaits whichever mode command matches the selected item, and
	/// at most one of the two checks can be true.
	/// </summary>
	private async void cmbSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (cmbSelect.SelectedItem != null && ViewModel is not null)
		{
			if (cmbSelect.SelectedItem == cmbSelectSearch)
			{
				await ViewModel.SelectSearch.Execute();
			}

			if (cmbSelect.SelectedItem == cmbSelectInstall)
			{
				await ViewModel.SelectInstalled.Execute();
			}
		}
	}
}
