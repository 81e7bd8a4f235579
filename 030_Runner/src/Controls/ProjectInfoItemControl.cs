/*
 * Shows one project's details from a ProjectInfoItemViewModel. When the control is activated,
 * one-way bindings copy the name, version and date, extra message, visibility flags and download
 * status onto the child controls. The download status feeds three bindings through the helper
 * methods below: the reload button's image and tooltip, the status icon canvas, and the colour of
 * the extra message. The reload button is also bound to the reload command. All bindings are
 * disposed together when the control is deactivated.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.ReactiveUI;

using ReactiveUI;

using Runner.Converters;
using Runner.Core.Models.Statuses;
using Runner.Core.ViewModels;
using Runner.LocalizationUI;

namespace Runner.Controls;

/// <summary>
/// interaction logic for ProjectInfoItemControl
/// </summary>
public partial class ProjectInfoItemControl : ReactiveUserControl<ProjectInfoItemViewModel>
{
    /// <summary>
    /// Tooltip show delay for the reload button, in milliseconds as Avalonia expects.
    /// </summary>
    private const int ToolTipDelay = 200;

    public ProjectInfoItemControl()
    {
        InitializeComponent();

        ToolTip.SetShowDelay(reloadProjectButton, ToolTipDelay);

        // Each binding is added to d, so all subscriptions end when the control is deactivated and
        // are created again on the next activation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(
                    ViewModel,
                    vm => vm.Name,
                    v => v.projectNameTextBlock.Text)
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.ActualVersionAndDate,
                    v => v.versionAndDateTextBlock.Text)
                .DisposeWith(d);

            // For NotFoundOnHub the converter returns the button's current Content.
            // ChangeReloadButtonInfo is then not called, so the button keeps its last image and
            // tooltip.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.DownloadStatus,
                    v => v.reloadProjectButton.Content,
                    value => value != ProjectDownloadStatus.NotFoundOnHub
                        ? ChangeReloadButtonInfo(value)
                        : reloadProjectButton.Content)
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.DownloadStatus,
                    v => v.projectStatusIcon.Child,
                    value => ChangeStatusImage(value))
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.AdditionalInfoText,
                    v => v.additionalMessageTextBlock.Text)
                .DisposeWith(d);

            // The message is hidden when the text is null, empty or only whitespace. For example,
            // "  " hides it.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.AdditionalInfoText,
                    v => v.additionalMessageTextBlock.IsVisible,
                    value => !string.IsNullOrWhiteSpace(value))
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.DownloadStatus,
                    v => v.additionalMessageTextBlock.Foreground,
                    value => GetAdditionalInfoColor(value))
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.IsVisible,
                    v => v.IsVisible)
                .DisposeWith(d);

            this.OneWayBind(
                    ViewModel,
                    vm => vm.IsVisibleUpdatedVersionText,
                    v => v.updatedVersionMessageTextBlock.IsVisible)
                .DisposeWith(d);

            this.BindCommand(
                    ViewModel,
                    vm => vm.ReloadProjectCommand,
                    v => v.reloadProjectButton)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Maps a status to a text colour key. Active gives Green, PreDownload gives Yellow and
    /// NotFoundOnHub gives Red. Uploaded and InWork fall through with no key set.
    /// </summary>
    private SolidColorBrush GetAdditionalInfoColor(ProjectDownloadStatus status)
    {
        var colorKey = string.Empty;
        switch (status)
        {
            case ProjectDownloadStatus.Active:
                colorKey = string.Concat("Green");
                break;
            case ProjectDownloadStatus.PreDownload:
                colorKey = string.Concat("Yellow");
                break;
            case ProjectDownloadStatus.NotFoundOnHub:
                colorKey = string.Concat("Red");
                break;
        }

        return new SolidColorBrush(ColorGetter.GetColor(colorKey, ColorType.Text));
    }

    /// <summary>
    /// Looks up a Canvas resource by key and returns it, and the binding places it as
    /// projectStatusIcon.Child.
    /// </summary>
    private Canvas ChangeStatusImage(ProjectDownloadStatus status)
    {
        var currentStatus = string.Empty;
        switch (status)
        {
            case ProjectDownloadStatus.Uploaded:
                currentStatus = "cloudIcon";
                break;
            case ProjectDownloadStatus.Active:
                currentStatus = "successIcon";
                break;
            case ProjectDownloadStatus.PreDownload:
                currentStatus = "attentionIcon";
                break;
            case ProjectDownloadStatus.InWork:
                currentStatus = "loadingSpinner";
                // The loadingSpinner resource is a single shared canvas. Clearing it before adding
                // a new 16x16 spinner keeps repeated InWork updates from stacking spinners. The !
                // operators assume the resource exists and is a Canvas; otherwise this throws.
                var container = this.FindResource(currentStatus) as Canvas;
                container!.Children.Clear();
                container!.Children.Add(new DonutSpinner
                {
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(4.0, 4.0, 0, 0)
                });

                break;
            case ProjectDownloadStatus.NotFoundOnHub:
                currentStatus = "failureIcon";
                break;
        }

        // The as cast yields null when the found resource is not a Canvas.
        return this.FindResource(currentStatus) as Canvas;
    }

    /// <summary>
    /// Builds a new 16x16 image on every status change and, as a side effect, sets the button's
    /// tooltip. Uploaded gives the download icon and text, while Active, PreDownload and InWork
    /// give the refresh icon and text. Other statuses leave the path and tooltip unset.
    /// </summary>
    private Image ChangeReloadButtonInfo(ProjectDownloadStatus status)
    {
        var reloadButtonStatus = new Image() { Height = 16, Width = 16 };
        var currentStatus = string.Empty;
        var toolTipMessage = string.Empty;
        switch (status)
        {
            case ProjectDownloadStatus.Uploaded:
                currentStatus = "avares://Runner/Assets/downloadIcon.png";
                toolTipMessage = LocalizationUI.Resources.ProjectItemControl_Download;
                break;
            case ProjectDownloadStatus.Active:
            case ProjectDownloadStatus.PreDownload:
            case ProjectDownloadStatus.InWork:
                currentStatus = "avares://Runner/Assets/refreshIcon.png";
                toolTipMessage = LocalizationUI.Resources.ProjectItemControl_Update;
                break;
        }

        // The tooltip is set on the button, not on the returned image, so it persists after the
        // button's Content is replaced.
        ToolTip.SetTip(reloadProjectButton, toolTipMessage);
        reloadButtonStatus.Source = BitmapConverter.ConvertStringToBitmap(currentStatus);

        return reloadButtonStatus;
    }
}
