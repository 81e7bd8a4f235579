/*
 * Shows an error message balloon whose extra content sits in an expander, with its look and text
 * driven by an ErrorMessageWithHiddenContentViewModel. Each time the control is activated, the
 * constructor wires one-way and two-way bindings from the view model to named child controls. The
 * bindings are disposed when the control is deactivated. The view model can also ask the view,
 * through an interaction, to close any open flyouts on the balloon text or the header text.
 */
using System;
using Avalonia.Controls;
using Avalonia.ReactiveUI;

using ReactiveUI;
using System.Reactive.Disposables;
using Runner.Core.ViewModels.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Avalonia.Data;
using Runner.Core.Models.Messages;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.LogicalTree;
using System.Reactive.Linq;
using System.Reactive;
using Runner.Converters;
using Avalonia.Controls.Primitives;

namespace Runner.Controls
{
    public partial class ErrorMessageWithHiddenContentBaloon : ReactiveUserControl<ErrorMessageWithHiddenContentViewModel>
    {
        public ErrorMessageWithHiddenContentBaloon()
        {
            InitializeComponent();
            // Bindings are made again on each activation and tied to d, so deactivation removes
            // them and they do not pile up.
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel,
                    vm => vm.SenderType,
                    v => v.stackPanel.HorizontalAlignment,
                    sender => MessagePlacementConverter.GetMessagePlacemnet(sender)
                    ).DisposeWith(d);

                // SenderType drives the panel alignment, the tail's render transform and both info
                // brushes, so one value keeps placement, tail and colors in step.
                this.OneWayBind(ViewModel,
                    vm => vm.SenderType,
                    v => v.baloonTail.RenderTransform,
                    sender => MessagePlacementConverter.GetScaleX(sender)
                    ).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.TextMessage,
                    v => v.baloonTextBlock.Text).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.SenderType,
                    v => v.messageTimeTextBlock.Foreground,
                    sender => ColorGetter.GetMessageInfoBrush(sender)).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.SenderType,
                    v => v.messageSenderTextBlock.Foreground,
                    sender => ColorGetter.GetMessageInfoBrush(sender)).DisposeWith(d);

                this.OneWayBind(ViewModel,
                vm => vm.TimeMessage,
                v => v.messageTimeTextBlock.Text).DisposeWith(d);


                // The converter also reads ViewModel!.Message, so ViewModel must be non-null
                // whenever the alias changes.
                this.OneWayBind(ViewModel,
                    x => x.Message.SenderAlias,
                    v => v.messageSenderTextBlock.Text,
                    alias => MessageInfoDecorations.GetSenderName(alias, ViewModel!.Message)).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    x => x.Message.SenderAlias,
                    v => v.messageSenderTextBlock.IsVisible,
                    alias => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel!.Message)).DisposeWith(d);


                // Two-way binding: when the user opens or closes the expander, IsExpanded in the
                // view model is updated.
                this.Bind(ViewModel,
                    vm => vm.IsExpanded,
                    v => v.expander.IsExpanded).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ExpanderHeaderText,
                    v => v.expanderHeader.Text).DisposeWith(d);

                // Also two-way, so edits to the header text flow back to TextAboveExpanderHeader.
                this.Bind(ViewModel,
                    vm => vm.TextAboveExpanderHeader,
                    v => v.textAboveExpander.Text).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.IsVisibleHeader,
                    v => v.textAboveExpander.IsVisible).DisposeWith(d);

                this.BindInteraction(ViewModel,
                    vm => vm.CloseFlayoutMenuInteraction,
                    CloseAllFlayoutMenuHandler).DisposeWith(d);

            });
        }

        /// <summary>
        /// Flyouts are UI objects, so the work is scheduled on RxApp.MainThreadScheduler; only
        /// flyouts that are currently open are hidden.
        /// </summary>
        private IObservable<Unit> CloseAllFlayoutMenuHandler(IInteractionContext<Unit, Unit> context)
        {
            return Observable.Start(() =>
               {
                   if (textAboveExpander.Flyout is { IsOpen:true } )
                   {
                       textAboveExpander.Flyout.Hide();
                   }

                   if (baloonTextBlock.Flyout is { IsOpen: true })
                   {
                       baloonTextBlock.Flyout.Hide();
                   }

                   // Setting the output lets the view model's interaction call complete with a
                   // result.
                   context.SetOutput(Unit.Default);

               }, RxApp.MainThreadScheduler);
        }
    }
}
