// The WPF dialogs for the interactive activities' MessageBox and InputBox (Activities.Interactive, in
// 060_VALVINOR): the agent's and Studio's App (067 compiles this file too) register them for the robots they run.
namespace Interactive.WPF
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using VALVINOR.Core;

    /// <summary>The WPF message box for interactive activities.</summary>
    public class MessageBox : IMessage<Activities.Interactive.MessageBox>
    {
        /// <summary>Waits for OK or the timeout; without a timeout the box stays open and the robot goes on.</summary>
        public void Show(Activities.Interactive.MessageBox messageBox) => Application.Current.Dispatcher.Invoke(() =>
        {
            var window = InteractiveWindow.Create(messageBox.Title, messageBox.Text, null, false, messageBox.Timeout);
            if (messageBox.Timeout > 0)
                window.ShowDialog();
            else
                window.Show();
        });
    }

    /// <summary>The WPF input box for interactive activities.</summary>
    public class InputBox : IMessage<Activities.Interactive.InputBox>
    {
        /// <summary>The typed (or picked) text is the answer; closing the box or its timeout gives none.</summary>
        public void Show(Activities.Interactive.InputBox inputBox) => inputBox.Answer = Application.Current.Dispatcher.Invoke(() =>
        {
            var answer = new TextBox { MinWidth = 320 };
            return InteractiveWindow.Create(inputBox.Title, inputBox.Text, answer, inputBox.IsSelectFile, inputBox.Timeout).ShowDialog() == true
                ? answer.Text
                : null;
        });
    }

    /// <summary>The box both dialogs show: the text, an answer field (with a file picker) and OK; it closes itself after the timeout (seconds).</summary>
    internal static class InteractiveWindow
    {
        public static Window Create(string title, string text, TextBox? answer, bool isSelectFile, int timeout)
        {
            var window = new Window
            {
                Title = title ?? string.Empty, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true, ResizeMode = ResizeMode.NoResize
            };
            var panel = new StackPanel { Margin = new Thickness(12), MinWidth = 320 };
            panel.Children.Add(new TextBlock { Text = text ?? string.Empty, TextWrapping = TextWrapping.Wrap, MaxWidth = 480, Margin = new Thickness(0, 0, 0, 8) });
            if (answer != null)
            {
                var line = new DockPanel { Margin = new Thickness(0, 0, 0, 8) };
                if (isSelectFile)
                {
                    var browse = new Button { Content = "...", MinWidth = 32, Margin = new Thickness(4, 0, 0, 0) };
                    browse.Click += (_, _) =>
                    {
                        var dialog = new OpenFileDialog { Title = title ?? string.Empty };
                        if (dialog.ShowDialog(window) == true)
                            answer.Text = dialog.FileName;
                    };
                    DockPanel.SetDock(browse, Dock.Right);
                    line.Children.Add(browse);
                }
                line.Children.Add(answer);
                panel.Children.Add(line);
            }
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
            // The input box is always modal: its OK sets the result, which closes it.
            ok.Click += (_, _) =>
            {
                if (answer != null)
                    window.DialogResult = true;
                else
                    window.Close();
            };
            panel.Children.Add(ok);
            window.Content = panel;
            if (timeout > 0)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(timeout) };
                timer.Tick += (_, _) => { timer.Stop(); window.Close(); };
                window.Closed += (_, _) => timer.Stop();
                timer.Start();
            }
            return window;
        }
    }
}
