/*
 * Shows a chat-message balloon whose colors, tail direction, alignment, time, sender label and
 * text follow the bound message view model, plus a button that opens a properties window. The
 * constructor loads the layout and looks up named elements first, so the bindings made on
 * activation have controls to target. Those bindings are disposed on deactivation.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.Util;
using Runner.Extensions;
using Runner.Core.ViewModels.Messages;
using Runner.Converters;
using System.Reactive.Disposables;

namespace Runner.Controls
{
    public class AddParameterMessageBaloon : ReactiveUserControl<OpenWindowViewModel>
    {
        /// <summary>
        /// Filled by InitializeComponent from the loaded layout's name scope; each stays null when
        /// no name scope is found.
        /// </summary>
        internal StackPanel stackPanel;
        internal Border baloonBorder;
        internal Button openPropertiesWindowButton;
        internal TextBlock BaloonTextBlock;
        internal TextBlock messageTimeTextBlock;
        internal TextBlock messageSenderTextBlock;
        internal Avalonia.Controls.Shapes.Path baloonTail;

        public AddParameterMessageBaloon()
        {
            InitializeComponent();
            this.WhenActivated(d => 
                  {
                      // These six bindings all derive from SenderType, so background, tail fill,
                      // tail flip, info text colors and alignment change together when the sender
                      // changes.
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonBorder.Background, sender => ColorGetter.GetBackgroundBrushForMessage(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.Fill, sender => ColorGetter.GetBackgroundBrushForMessage(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.baloonTail.RenderTransform, sender => MessagePlacementConverter.GetScaleX(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageTimeTextBlock.Foreground, sender => ColorGetter.GetMessageInfoBrush(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.messageSenderTextBlock.Foreground, sender => ColorGetter.GetMessageInfoBrush(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, vm => vm.SenderType, v => v.stackPanel.HorizontalAlignment,sender=> MessagePlacementConverter.GetMessagePlacemnet(sender)).DisposeWith(d);
                      this.OneWayBind(ViewModel, x => x.TimeMessage, v => v.messageTimeTextBlock.Text).DisposeWith(d);
                      // The converter also reads ViewModel.Message, but it re-runs only when
                      // SenderAlias changes.
                      this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.Text, alias => MessageInfoDecorations.GetSenderName(alias, ViewModel.Message)).DisposeWith(d);
                      this.OneWayBind(ViewModel, x => x.Message.SenderAlias, v => v.messageSenderTextBlock.IsVisible, alias => MessageInfoDecorations.GetSenderVisibility(alias, ViewModel.Message)).DisposeWith(d);
                      // Bind is two-way, so Text changes on the block flow back into TextMessage.
                      this.Bind(ViewModel, vm => vm.TextMessage, v => v.BaloonTextBlock.Text).DisposeWith(d);
                      this.BindCommand(ViewModel, vm => vm.OpenPropertiesWindowCommand, v => v.openPropertiesWindowButton).DisposeWith(d);
                      this.BindOpenPropertyWindowInteraction(ViewModel);
                  }
                );
        }

        /// <summary>
        /// Passing false skips loading the layout and only re-runs the name lookups.
        /// </summary>
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            stackPanel = this.FindNameScope()?.Find<StackPanel>("stackPanel");
            baloonBorder = this.FindNameScope()?.Find<Border>("baloonBorder");
            openPropertiesWindowButton = this.FindNameScope()?.Find<Button>("openPropertiesWindowButton");
            BaloonTextBlock = this.FindNameScope()?.Find<TextBlock>("BaloonTextBlock");
            messageTimeTextBlock = this.FindNameScope()?.Find<TextBlock>("messageTimeTextBlock");
            messageSenderTextBlock = this.FindNameScope()?.Find<TextBlock>("messageSenderTextBlock");
            baloonTail = this.FindNameScope()?.Find<Avalonia.Controls.Shapes.Path>("baloonTail");
        }
    }
}
