/*
 * Dialog for choosing a type from a searchable list, with a grid of generic arguments shown only
 * for generic type definitions. On activation it binds the type list, selection, search text and
 * argument items, and closes with DialogResult true when CreateType runs. When the view model asks
 * for a generic argument, the interaction opens another instance of this window as a child dialog
 * for that argument.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using static UI.LocalizationUI.UIElements;
using ReactiveUI;
using UI.Controls;
using UI.ViewModels.TypeBrowser;
using UI.LocalizationUI;

namespace UI.Views.TypeBrowser;

public partial class TypeBrowserWindow : ReactiveWindow<TypeBrowserViewModel>
{
    public TypeBrowserWindow()
    {
        this.InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(this.ViewModel, vm => vm.CreateType, v => v.OkButton).DisposeWith(d);
            this.WhenAnyObservable(v => v.ViewModel.CreateType)
               .Select(_ => true)
               .BindTo(this, v => v.DialogResult)
               .DisposeWith(d);

            this.OneWayBind(this.ViewModel, vm => vm.Types, v => v.TypesListBox.ItemsSource).DisposeWith(d);
            this.Bind(this.ViewModel, vm => vm.SelectedType, v => v.TypesListBox.SelectedItem).DisposeWith(d);
            this.Bind(this.ViewModel, vm => vm.SearchQuery, v => v.WatermarkSearchBox.Text).DisposeWith(d);
            this.OneWayBind(this.ViewModel, vm => vm.GenericTypes, v => v.ItemsControl.ItemsSource).DisposeWith(d);

            this.OneWayBind(
                    this.ViewModel,
                    vm => vm.IsGenericTypeDefinition,
                    v => v.GridTypeInfo.Visibility,
                    result => result ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            this.BindInteraction(this.ViewModel, vm => vm.ShowGenericTypeBrowser, context =>
            {
                // Observable.Start on the main-thread scheduler keeps window creation on the UI
                // thread, and ShowDialog blocks until the nested dialog closes, so the output is
                // set only afterwards.
                return Observable.Start(() =>
                {
                    ViewModel_SelectGenericTypeRequested(context.Input);
                    context.SetOutput(Unit.Default);
                }, RxApp.MainThreadScheduler);
            }).DisposeWith(d);
        });
    }

    private void ViewModel_SelectGenericTypeRequested(TypeBrowserViewModel argumentViewModel)
    {
        var parent = this.GetWindow();
        // Each nested dialog opens 40 units right of and below its parent, so a chain of argument
        // dialogs cascades.
        var argumentDialog = new TypeBrowserWindow
        {
            ViewModel = argumentViewModel,
            Owner = parent,
            WindowStartupLocation = WindowStartupLocation.Manual,
            Left = parent.Left + 40,
            Top = parent.Top + 40
        };

        // The backtick suffix of a generic type name is cut for the title, so "Dictionary`2"
        // becomes "Dictionary", while names without a backtick stay whole.
        var name = this.ViewModel.SelectedType.Name;
        var split = name.IndexOf('`');
        if (split > -1)
        {
            name = name.Substring(0, split);
        }

        argumentDialog.Title = string.Format(TypeBrowser_WindowTitle_GenericFormat, argumentViewModel.GenericParameterName, name);
        argumentDialog.ShowDialog();
    }
}
