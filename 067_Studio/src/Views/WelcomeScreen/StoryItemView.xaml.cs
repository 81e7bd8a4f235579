/*
 * Shows one recent-story entry on the welcome screen. On activation it binds the view model's
 * type, name, catalog, full catalog path and open date to the visual elements, and turns left
 * clicks into view model commands. Bindings and subscriptions are disposed on deactivation.
 * Resizing feeds the catalog column's width back to the view model as a character count.
 */
using Studio.Assistive;
using Studio.ViewModels.WelcomeScreen;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Styles;

namespace Studio.Views.WelcomeScreen
{
    public partial class StoryItemView : ReactiveUserControl<StoryItemViewModel>
    {
        /// <summary>
        /// Assumed width of one character, used to convert between column pixels and characters.
        /// </summary>
        private const int PixelsPerSymbol = 8;
        private const int ColumnsMargin = 15;

        public StoryItemView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Types other than File or Project get a null style.
                this.OneWayBind(ViewModel, vm => vm.Type, v => v.IconPath.Style, type => type switch
                {
                    StoryItemTypes.File => FindResource(Icons.ScriptIconStyle),
                    StoryItemTypes.Project => FindResource(Icons.ProjectIconStyle),
                    _ => null
                }).DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.Name,
                        v => v.NameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.Catalog,
                        v => v.CatalogTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.CatalogFullPath,
                        v => v.PopUpTextBlock.Text)
                    .DisposeWith(d);

                // Only the date component is bound, with the time of day zeroed.
                this.OneWayBind(ViewModel,
                        vm => vm.OpenDateTime.Date,
                        v => v.DateTextBlock.Text)
                    .DisposeWith(d);

                this.ItemRoot.Events().MouseLeftButtonDown
                    .Select(_ => Unit.Default) // change Event args to Unit to unify with command  input
                    .InvokeCommand(this, x => x.ViewModel.OpenFile)
                    .DisposeWith(d);

                this.DeleteIconBorder.Events().MouseLeftButtonDown
                    .Select(e =>
                    {
                        // Marking the routed event handled keeps it from reaching handlers on
                        // enclosing elements.
                        e.Handled = true;
                        return Unit.Default;
                    }) // change Event args to Unit to unify with command  input
                    .InvokeCommand(this, x => x.ViewModel.DeleteStoryItemCommand)
                    .DisposeWith(d);
            });
        }

        private void ItemRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // For example, a 160-pixel column allows 160 / 8 = 20 characters.
            ViewModel!.UpdateCatalogLength((int)(ColumnCatalog.ActualWidth / PixelsPerSymbol));
            // Uses the catalog length after the update. For example, 20 characters give 20 * 8 -
            // 15 = 145 pixels, and an empty catalog gives 0 instead of -15.
            ColumnCatalog.MinWidth = Math.Max(0, ViewModel.Catalog.Length * PixelsPerSymbol - ColumnsMargin);
        }
    }
}
