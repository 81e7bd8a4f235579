/*
 * A WPF control that, each time it is activated, adds a row of icon buttons to ButtonStackPanel
 * for editing one step property value, choosing them from flags on the property's metadata. The
 * edit button is always added; the others depend on those flags, and the Excel button also depends
 * on a feature flag. Each Create method wires a button to a view-model command and may bind its
 * visibility or enabled state and register interaction handlers, putting subscriptions into the
 * activation's CompositeDisposable. On deactivation the children added after activation are
 * removed again, so reactivating does not stack duplicate buttons.
 */
using CodeContractor;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Studio.LocalizationUI;
using Studio.ViewModels.Extensions.MessageBox;
using UI.Styles;
using Xceed.Wpf.Toolkit;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;

public partial class ExpressionButtonView
    : ReactiveUserControl<StepPropertyValueEditorViewModel>
{
    /// <summary>
    /// Registered under the name of StepPropertyViewModel; the change callback copies the new value
    /// into ViewModel, so setting this property from XAML has the same effect as assigning
    /// ViewModel directly.
    /// </summary>
    public static readonly DependencyProperty StepPropertyValueEditorViewModelProperty =
        DependencyProperty.Register(nameof(StepPropertyViewModel), typeof(StepPropertyValueEditorViewModel), typeof(ExpressionButtonView), new FrameworkPropertyMetadata(null,
            (o, e) => ((ExpressionButtonView)o).ViewModel = (StepPropertyValueEditorViewModel)e.NewValue));

    public StepPropertyValueEditorViewModel StepPropertyViewModel
    {
        get => ViewModel!;
        set => ViewModel = value;
    }

    public ExpressionButtonView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // The child count is taken before any button is added; disposing removes everything
            // from that index onward. For example, with 1 child at activation and 3 buttons added,
            // the count becomes 4 and RemoveRange(1, 3) leaves only the original child.
            var initialCount = ButtonStackPanel.Children.Count;
            Disposable.Create(() => ButtonStackPanel.Children.RemoveRange(initialCount, ButtonStackPanel.Children.Count - initialCount))
                .DisposeWith(d);
            // Added before any optional button, so the edit button always comes first after the
            // pre-existing children.
            CreateEditPropertyButton(d);

            if (ViewModel!.StepPropertyValue.Property.IsVisualProviderEnabled)
            {
                CreateSelectUiOrWebElementButton(d);
            }
            
            if (ViewModel!.StepPropertyValue.Property.IsImageChooser)
            {
                CreateSelectImageButton(d);
            }

            if (ViewModel!.StepPropertyValue.Property.IsFilePathChooser)
            {
                CreateSelectFileOrDirectoryButton(d);
            }

            if (ViewModel!.StepPropertyValue.Property.IsDateTimeChooser)
            {
                CreateDateTimePropertyButton(d);
            }

            // The Excel range button needs both the feature flag and a property type of either
            // ExcelCellRangeSelector or ExcelCellSelector; either type gets the same button and
            // command.
            if (RpaFeatureManager.Default.IsEnabled(Features.StudioApiEnhancement))
            {
                if (ViewModel!.StepPropertyValue.Property.Type == typeof(VALVINOR.Core.CustomProperty.ExcelCellRangeSelector)
                    || ViewModel!.StepPropertyValue.Property.Type == typeof(VALVINOR.Core.CustomProperty.ExcelCellSelector))
                {
                    CreateExcelCellRangeSelectorButton(d);
                }
            }
        });
    }

    /// <summary>
    /// Adds a target-icon button that runs ShowExcelCellRange; no visibility or enabled-state
    /// binding is set up for it, unlike the edit button.
    /// </summary>
    private void CreateExcelCellRangeSelectorButton(CompositeDisposable d)
    {
        var createExcelCellRangeSelectorButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.TargetIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
            Command = ViewModel!.ShowExcelCellRange
        };

        ButtonStackPanel.Children.Add(createExcelCellRangeSelectorButton);
    }

    private void CreateEditPropertyButton(CompositeDisposable d)
    {
        var editPropertyButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.EditIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
            Command = ViewModel!.EditProperty
        };

        // Observable.Return emits IsBeingEdited once at activation, so the border reflects the
        // value at that moment and does not follow later changes.
        Observable.Return(ViewModel!.IsBeingEdited).BindTo(editPropertyButton, x => x.IsBorderEnabled)
            .DisposeWith(d);

        // CanExecute is a bool stream bound to Visibility, so the button is shown or hidden as the
        // command becomes runnable or not, for as long as the activation lasts.
        this.WhenAnyObservable(x => x.ViewModel!.EditProperty.CanExecute)
            .BindTo(editPropertyButton, x => x.Visibility)
            .DisposeWith(d);
            
        ButtonStackPanel.Children.Add(editPropertyButton);
    }

    private void CreateDateTimePropertyButton(CompositeDisposable d)
    {
        UI.Controls.RaldeVoButton selectDateTimeButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.CalendarIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
            ToolTip = UIElements.PropertiesPanelControl_DateTimeChooseButton_ToolTip,
            Command = ViewModel!.SelectDateTime
        };

        // Zero width and height keep the picker from taking space in the panel; it is only used to
        // open its calendar popup from code.
        DateTimePicker selectDateTimeCalendar = new DateTimePicker
        {
            Width = 0,
            Height = 0,
            AutoCloseCalendar = true,
            TimeFormat = DateTimeFormat.LongTime,
            UpdateValueOnEnterKey = true
        };

        // When the view model raises ShowDateTimePicker, the handler opens the picker on the main
        // thread, waits until it closes and returns the chosen value as the interaction output.
        this.BindInteraction(ViewModel!, vm => vm.ShowDateTimePicker, context =>
                Observable.StartAsync(async () =>
                {
                    // A null Value and DateTime.MinValue both give default here, so in either case
                    // the calendar opens on the current date and time.
                    if (selectDateTimeCalendar.Value.GetValueOrDefault() == default)
                    {
                        selectDateTimeCalendar.Value = DateTime.Now;
                    }
                    selectDateTimeCalendar.IsOpen = true;
                    // WhenAnyValue emits the current IsOpen first, which is true right after
                    // opening, so FirstAsync skips it and completes only when the popup closes.
                    _ = await selectDateTimeCalendar.WhenAnyValue(c => c.IsOpen).FirstAsync(isOpen => isOpen == false);
                    // The picker's Value is returned, so the display format and culture do not
                    // matter; a cleared picker yields the default value.
                    var dateTimeValue = selectDateTimeCalendar.Value.GetValueOrDefault();
                    context.SetOutput(dateTimeValue);
                }, RxApp.MainThreadScheduler))
            .DisposeWith(d);

        ButtonStackPanel.Children.Add(selectDateTimeButton);
        // The picker goes into the panel next to its button so it lives in the visual tree and is
        // removed with the other added children on deactivation.
        ButtonStackPanel.Children.Add(selectDateTimeCalendar);
    }

    private void CreateSelectUiOrWebElementButton(CompositeDisposable d)
    {
        var selectElementButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.ClickIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
            Command = ViewModel!.SelectUiOrWebElement,
        };

        this.WhenAnyObservable(x => x.ViewModel!.SelectUiOrWebElement.CanExecute)
            .BindTo(selectElementButton, x => x.Visibility)
            .DisposeWith(d);
            
        // These interaction bindings share the activation's lifetime with the button, so they are
        // registered once per activation.
        this.BindShowElementSelectorInteraction()
            .DisposeWith(d);

        this.BindShowElementSelectorErrorInteraction()
            .DisposeWith(d);

        ButtonStackPanel.Children.Add(selectElementButton);
    }

    private void CreateSelectImageButton(CompositeDisposable d)
    {
        var selectImageButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.CreateIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
            Command = ViewModel!.SelectImage
        };

        // Like the edit button's border, this is a one-time snapshot: the button is disabled if
        // the value was being edited at activation.
        Observable.Return(!ViewModel!.IsBeingEdited).BindTo(selectImageButton, x => x.IsEnabled)
                .DisposeWith(d);

        this.WhenAnyObservable(x => x.ViewModel!.SelectImage.CanExecute)
            .BindTo(selectImageButton, x => x.Visibility)
            .DisposeWith(d);

        // The screen-region selector interaction is bound only when the image button exists, and
        // ends with the activation.
        this.BindShowScreenRegionSelectorInteraction()
            .DisposeWith(d);

        ButtonStackPanel.Children.Add(selectImageButton);
    }

    private void CreateSelectFileOrDirectoryButton(CompositeDisposable d)
    {
        var selectFileOrDirectoryButton = new UI.Controls.RaldeVoButton
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            IconStyle = (Style)FindResource(Icons.OpenFolderIconStyle),
            Style = (Style)FindResource("RaldeVoSize32ClickableIconButtonStyle"),
        };

        // Same one-time snapshot of IsBeingEdited as for the image button, taken before the
        // command is chosen.
        Observable.Return(!ViewModel!.IsBeingEdited).BindTo(selectFileOrDirectoryButton, x => x.IsEnabled)
            .DisposeWith(d);

        // File and Directory bind the button straight to one command; All leaves Command unset and
        // opens a menu offering both. Any other value leaves the button with no command.
        switch (ViewModel!.StepPropertyValue.Property.FilePathChooserFileType)
        {
            case VALVINOR.Enums.FileType.File:
                selectFileOrDirectoryButton.Command = ViewModel!.SelectFilePath;
                break;

            case VALVINOR.Enums.FileType.Directory:
                selectFileOrDirectoryButton.Command = ViewModel!.SelectDirectoryPath;
                break;

            case VALVINOR.Enums.FileType.All:
                // Each click sets ContextMenu.IsOpen to true; the menu is assigned further down,
                // before any click can arrive, so the binding finds it.
                selectFileOrDirectoryButton
                    .Events().Click.Select(_ => true)
                    .BindTo(selectFileOrDirectoryButton, b => b.ContextMenu.IsOpen)
                    .DisposeWith(d);

                var contextMenu = new System.Windows.Controls.ContextMenu();

                var selectFileMenuItem = new MenuItem
                {
                    Header = UIElements.PropertiesPanelControl_FileChooseButton_File,
                    Command = ViewModel!.SelectFilePath
                };
                contextMenu.Items.Add(selectFileMenuItem);

                var selectDirectoryMenuItem = new MenuItem
                {
                    Header = UIElements.PropertiesPanelControl_FileChooseButton_Diretory,
                    Command = ViewModel!.SelectDirectoryPath,
                };
                contextMenu.Items.Add(selectDirectoryMenuItem);

                selectFileOrDirectoryButton.ContextMenu = contextMenu;

                break;
        }

        // Both dialog interactions are registered whatever the file type, since the All menu can
        // trigger either command.
        this.BindShowFileDialogInteraction()
            .DisposeWith(d);

        this.BindShowDirectoryDialogInteraction()
            .DisposeWith(d);

        ButtonStackPanel.Children.Add(selectFileOrDirectoryButton);
    }
}
