using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Media;
using Runner.Core.MessageBox;
using Runner.Core.Util;

namespace Runner.Views.MessageBoxes
{
    /// <summary>
    /// What the message-box windows share: the answer buttons (one per result, captions from the button styles
    /// when given) and the shade over the owning main window while the box is open.
    /// </summary>
    public class MessageBoxDecorator
    {
        private readonly Action _close;
        private readonly MessageBox _messageBox;
        private Border? _blackout;

        public MessageBoxDecorator(Action close, MessageBox messageBox)
        {
            _close = close;
            _messageBox = messageBox;
        }

        /// <summary>
        /// Puts one button per answer into <paramref name="grid"/>, side by side. The windows' own close button
        /// stands for Cancel when the choice is Ok/Cancel or Cancel alone, so only Yes/No/Cancel adds a Cancel here.
        /// </summary>
        public void AddButtonsToGrid(Grid grid, MessageBoxButtons buttons, IEnumerable<ButtonStyle>? styles)
        {
            var results = buttons switch
            {
                MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
                MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                MessageBoxButtons.Cancel => Array.Empty<DialogResult>(),
                _ => new[] { DialogResult.Ok },
            };
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            foreach (var result in results)
            {
                var button = new Button
                {
                    Content = styles?.FirstOrDefault(s => s.Result == result)?.Text ?? result.ToString(),
                    Margin = new Avalonia.Thickness(8, 0),
                };
                button.Classes.Add("DialogResultButton");
                button.Click += (_, _) =>
                {
                    _messageBox.DialogResult = result;
                    _close();
                };
                Grid.SetColumn(button, grid.ColumnDefinitions.Count);
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                grid.Children.Add(button);
            }
        }

        /// <summary>The shade is the main window's blackOut border; other owners have none.</summary>
        public void FindBlackoutBorder(WindowBase? owner) => _blackout = (owner as MainWindow)?.blackOut;

        public void SetBlackout() => Shade(ColorConstants.Blackout, 1);

        public void RemoveBlackout() => Shade(ColorConstants.Transparent, 0);

        private void Shade(string colorKey, int zIndex)
        {
            if (_blackout is null)
                return;
            _blackout.Background = new SolidColorBrush(ColorGetter.GetColor(colorKey, ColorType.Background));
            _blackout.ZIndex = zIndex;
        }
    }
}
