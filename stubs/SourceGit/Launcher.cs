// Stands in for SourceGit's main window: shows the status and the last commits of the repository opened with
// Models.Watcher.Open (nothing when none is open).
using System.Windows;
using System.Windows.Controls;
using SourceGit.Commands;
using SourceGit.Models;

namespace SourceGit
{
    public class Launcher : Window
    {
        public Launcher()
        {
            var repository = Watcher.Current;
            Title = repository?.Name ?? "SourceGit";
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new TextBox
            {
                IsReadOnly = true,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Text = repository == null
                    ? string.Empty
                    : new QueryText(repository.Path, "status").Result() + "\n\n" + new QueryText(repository.Path, "log", "-20", "--oneline").Result(),
            };
        }
    }
}
