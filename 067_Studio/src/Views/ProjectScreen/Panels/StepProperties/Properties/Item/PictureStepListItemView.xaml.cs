/*
 * Shows a picture property as an image, with buttons to edit it or pick a new one, all driven by
 * the view model. Each new value is converted to a WPF bitmap, and the active document's file
 * saving is held off during the conversion. Edit state decides which control is usable: while
 * editing, the edit button shows a border, the select button is disabled and clicking the image
 * runs the edit command.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using AvalonDock.Controls;
using VALVINOR.Core.Attributes;
using Images.Core;
using JetBrains.Annotations;
using ReactiveUI;
using Splat;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    /// <summary>
    /// Interaction logic for PictureStepListItemView.xaml.
    /// </summary>
    [PropertyView("Picture"), UsedImplicitly]
    public partial class PictureStepListItemView
    {
        public PictureStepListItemView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Outside a ProjectScreenView this falls back to a stream that never emits, so the
                // WithLatestFrom below never fires and the image stays empty.
                var documentChanged = this.FindVisualAncestor<ProjectScreenView>()?
                                   .WhenAnyValue(x => x.ViewModel!.ActiveDocument) ??
                               Observable.Never<ScriptDocumentViewModel>();
                
                // update image with
                // - changed picture
                // - changed document (happens e.g. when another document is opened)
                d(this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Value)
                        .WithLatestFrom(documentChanged, (value, document) => (value, document))
                        .Select(tuple =>
                        {
                            // ensure file is not open during saving
                            using var blockSaving = tuple.document.BlockFileSaving();
                            // Values that are not a Picture give a null source, which clears the
                            // image; the saving block is released when this lambda returns.
                            return (tuple.value as Picture)?.Bitmap.ToWpfBitmap();
                        })
                        .BindTo(this, v => v.PropertyImage.Source)
                );
                
                d(this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.EditPropertyButton.IsBorderEnabled));
                d(this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectImageButton.IsEnabled, isBeingEdited => !isBeingEdited));
                
                // The filter reads IsBeingEdited at click time, so clicks outside edit mode are
                // ignored.
                d(this.PropertyImage.Events()
                    .PreviewMouseLeftButtonDown
                    .Where(_ => ViewModel!.IsBeingEdited)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel!.EditProperty)
                );
                d(this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton));
                // Each button is shown or hidden as its command's CanExecute changes.
                d(this.WhenAnyObservable(view => view.ViewModel!.EditProperty.CanExecute)
                    .BindTo(this, v => v.EditPropertyButton.Visibility));
                d(this.BindShowEditorDialogInteraction());

                d(this.BindCommand(ViewModel, vm => vm.SelectImage, v => v.SelectImageButton));
                d(this.WhenAnyObservable(view => view.ViewModel!.SelectImage.CanExecute)
                    .BindTo(this, v => v.SelectImageButton.Visibility));
                d(this.BindShowScreenRegionSelectorInteraction());
            });
        }
    }
}
