/*
 * Settings window for managing browser web drivers: it builds its own view model, then on
 * activation binds the driver list, the selected driver, its install status text and the install,
 * update, uninstall and open-folder buttons. A busy indicator appears while install or update
 * runs, with text naming the running one. Errors raised through the shared error interaction are
 * shown in a message box on the UI thread. Escape or the close button closes the window, and every
 * binding and handler is disposed on deactivation.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using ReactiveUI;
using Splat;
using Studio.Interactions;
using Studio.LocalizationUI;
using Studio.ViewModels.SettingsScreen;
using UI.Windows;
using Extensions = UI.Extensions;

namespace Studio.Views.SettingsScreen;

public partial class WebDriverManagerView
{
	public WebDriverManagerView()
	{
		InitializeComponent();

		// Created before activation so the bindings below have a view model to attach to.
		ViewModel = new WebDriverManagerViewModel();

		this.WhenActivated(d =>
		{
			this.OneWayBind(ViewModel,
					vm => vm.WebDrivers,
					view => view.BrowserList_Combobox.ItemsSource)
				.DisposeWith(d);

			this.Bind(ViewModel,
					vm => vm.SelectedDriver,
					view => view.BrowserList_Combobox.SelectedItem)
				.DisposeWith(d);

			this.OneWayBind(ViewModel,
					vm => vm.SelectedDriver.IsInstalled,
					v => v.DriverInstallInfo_TextBlock.Text,
					isInstalled => isInstalled
						? UIElements.WebDriverManager_StatusInstalled
						: UIElements.WebDriverManager_StatusNotInstalled)
				.DisposeWith(d);

			// Each IsExecuting change from either command becomes Visible for true and Collapsed
			// for false.
			ViewModel.Install.IsExecuting
				.Merge(ViewModel.Update.IsExecuting)
				.Select(x => x ? Visibility.Visible : Visibility.Collapsed)
				.BindTo(this, v => v.busyIndicator.Visibility)
				.DisposeWith(d);

			ViewModel.Update.IsExecuting
				.Where(b => b)
				.Select(_ => UIElements.WebDriverManager_UpdatingDriver)
				.BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
				.DisposeWith(d);

			ViewModel.Install.IsExecuting
				.Where(b => b)
				.Select(_ => UIElements.WebDriverManager_InstallingDriver)
				.BindTo(this, v => v.busyIndicator.busyIndicatorTextBlock.Text)
				.DisposeWith(d);

			this.BindCommand(ViewModel,
					vm => vm.Install,
					v => v.Install_Button)
				.DisposeWith(d);
			
			this.BindCommand(ViewModel,
					vm => vm.Update,
					v => v.Update_Button)
				.DisposeWith(d);

			this.BindCommand(ViewModel,
					vm => vm.Uninstall,
					v => v.Uninstall_Button)
				.DisposeWith(d);
			
			this.BindCommand(ViewModel,
					vm => vm.OpenDir,
					v => v.OpenDir_Button)
				.DisposeWith(d);


			// The handler exists only while the view is active; SetOutput completes the
			// interaction so the code that raised it can continue.
			MessageInteractions.Error.RegisterHandler(interaction =>
					Observable.Start(() =>
						{
							MessageBoxes.Show(
								this,
								string.Format(UIElements.WebDriverManager_InstallErrorFormat,
									interaction.Input.Message),
								UIElements.WebDriverManager_InstallErrorTitle);

							interaction.SetOutput(Unit.Default);
						},
						RxApp.MainThreadScheduler))
				.DisposeWith(d);


			this.Events().KeyUp
				.Where(x => x.Key == System.Windows.Input.Key.Escape)
				.Subscribe(key => { Close(); })
				.DisposeWith(d);

			Close_Button.Events()
				.Click.Subscribe(args => Close())
				.DisposeWith(d);
		});
	}
}
