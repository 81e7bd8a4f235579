// Stands in for Ookii.Dialogs.Wpf: VistaOpenFileDialog, VistaSaveFileDialog and VistaFolderBrowserDialog,
// passed through to WPF's Microsoft.Win32 OpenFileDialog, SaveFileDialog and OpenFolderDialog.
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    public abstract class VistaFileDialog
    {
        private protected abstract Microsoft.Win32.FileDialog Dialog { get; }

        public string Filter { get => Dialog.Filter; set => Dialog.Filter = value; }

        public string FileName { get => Dialog.FileName; set => Dialog.FileName = value; }

        public string[] FileNames => Dialog.FileNames;

        public string InitialDirectory { get => Dialog.InitialDirectory; set => Dialog.InitialDirectory = value; }

        public bool? ShowDialog() => Dialog.ShowDialog();

        public bool? ShowDialog(Window? owner) => owner is null ? Dialog.ShowDialog() : Dialog.ShowDialog(owner);
    }

    public class VistaOpenFileDialog : VistaFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog _dialog = new();

        private protected override Microsoft.Win32.FileDialog Dialog => _dialog;

        public bool Multiselect { get => _dialog.Multiselect; set => _dialog.Multiselect = value; }
    }

    public class VistaSaveFileDialog : VistaFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog _dialog = new();

        private protected override Microsoft.Win32.FileDialog Dialog => _dialog;
    }

    public class VistaFolderBrowserDialog
    {
        private readonly Microsoft.Win32.OpenFolderDialog _dialog = new();

        public string SelectedPath { get => _dialog.FolderName; set => _dialog.FolderName = value; }

        public bool? ShowDialog() => _dialog.ShowDialog();

        public bool? ShowDialog(Window? owner) => owner is null ? _dialog.ShowDialog() : _dialog.ShowDialog(owner);
    }
}
