/*
 * Shows a picture-valued step property as a WPF image and wires the edit and select-image buttons
 * to the view model's commands. All bindings are created on activation and disposed together when
 * the control deactivates. The image refreshes on each property value change, paired with the
 * active document of the enclosing project screen view.
 */
using Studio.Core;
using Studio.Core.Helpers;
using Studio.Core.Interaction;
using Studio.ViewModels.Helpers;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Images.Core;
using Image = System.Windows.Controls.Image;
using ContentControl = System.Windows.Controls.ContentControl;
using AvalonDock.Controls;

namespace Studio.Views.ProjectScreen.Panels;


/// <summary>
/// Interaction logic for PictureStepPropertyView.xaml
/// </summary>
[ViewContract("PictureStepPropertyView")]
public partial class PictureStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
{

    public PictureStepPropertyView()
    {
        InitializeComponent();
        this.WhenActivated(d => 
        { 
            // Without a ProjectScreenView ancestor this falls back to Observable.Never, so
            // WithLatestFrom never emits and the image stays unset.
            var docVm = this.FindVisualAncestor<ProjectScreenView>()?.WhenAnyValue(x => x.ViewModel.ActiveDocument) ?? Observable.Never<ScriptDocumentViewModel>(); 
            this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Value)
                .WithLatestFrom(docVm, (value, document) => (value, document)) 
                .Select(tuple => 
                {   
                    // File saving on the active document stays blocked while the bitmap converts;
                    // the block is disposed when the lambda returns.
                    using var block = tuple.document.BlockFileSaving(); 

                    // Any value that is not a Picture, including null, clears the image.
                    return tuple.value is Picture picture ? picture.Bitmap.ToWpfBitmap() : null; 
                           }) 
                .BindTo(this, v => v.PropertyImage.Source) 
                .DisposeWith(d); 
            this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v=>v.EditPropertyButton.IsBorderEnabled).DisposeWith(d);
            // Image selection is disabled while the property is being edited, the inverse of the
            // edit button's border.
            this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectImageButton.IsEnabled, value => !value).DisposeWith(d);
            // While editing, clicking the image itself also runs EditProperty.
            PropertyImage.Events().PreviewMouseLeftButtonDown 
                .Where(_ => ViewModel!.IsBeingEdited) 
                .Select(_ => Unit.Default) 
                .InvokeCommand(this, v => v.ViewModel!.EditProperty) 
                .DisposeWith(d); 
            this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton).DisposeWith(d); 
            // The edit button's visibility follows whether EditProperty can currently execute.
            this.WhenAnyObservable(v => v.ViewModel!.EditProperty.CanExecute) 
                .BindTo(this, v => v.EditPropertyButton.Visibility) 
                .DisposeWith(d); 
            this.BindShowEditorDialogInteraction() 
                .DisposeWith(d); 
            this.BindCommand(ViewModel, vm => vm.SelectImage, v => v.SelectImageButton).DisposeWith(d); 
            // The select button's visibility follows whether SelectImage can currently execute.
            this.WhenAnyObservable(v => v.ViewModel!.SelectImage.CanExecute) 
                .BindTo(this, v => v.SelectImageButton.Visibility) 
                .DisposeWith(d);
            this.BindShowScreenRegionSelectorInteraction().DisposeWith(d);
        });
    }
}
