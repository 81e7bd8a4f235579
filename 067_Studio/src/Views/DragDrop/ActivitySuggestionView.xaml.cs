/*
 * Renders one activity suggestion. It shows an image built from the activity's icon or raw image
 * data, the activity's display name, and its group in parentheses.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using VALVINOR.Core;
using OneOf;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.Project.Helpers;
using Studio.ViewModels;
using Studio.ViewModels.DragDrop;
using Studio.Views.CustomControls;
using Colors = System.Windows.Media.Colors;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using UserControl = System.Windows.Controls.UserControl;

namespace Studio.Views.DragDrop;

/// <summary>
///     Interaction logic for ActivitySuggestionView.xaml
/// </summary>
public partial class ActivitySuggestionView : ReactiveUserControl<Activity>
{
    public ActivitySuggestionView()
    {
        InitializeComponent();
        this.WhenActivated(HandleActivation);

        void HandleActivation(System.Reactive.Disposables.CompositeDisposable d)
        {
            // Re-evaluates whenever ImageData or Icon changes; a non-null Icon takes precedence,
            // otherwise the image is built from ImageData.
            this.WhenAnyValue(v => v.ViewModel!.ImageData, v => v.ViewModel!.Icon,
                    (data, icon) =>
                    {
                        return icon is not null
                            ? ImageHelper.Create(icon)
                            : ImageHelper.Create(data);
                    })
                .BindTo(this, v => v.ActivityImage.Source)
                .DisposeWith(d);

            this.OneWayBind(ViewModel!, vm => vm.ScreenName, v => v.ActivityNameTextBlock.Text)
                .DisposeWith(d);

            // Only the text after the last dot of Path is shown, so "Files.Read.Copy" becomes
            // "(Copy)"; a path without dots is shown whole inside the parentheses.
            this.OneWayBind(ViewModel!, vm => vm.Path, v => v.ActivityGroupTextBlock.Text,
                    path => $"({path.Split(".").Last()})")
                .DisposeWith(d);
        }
    }
}
