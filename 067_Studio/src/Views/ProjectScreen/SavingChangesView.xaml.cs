using System.Windows;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen;

namespace Studio.Views.ProjectScreen
{
	/// <summary>Save, discard or cancel: ShowDialog gives true, false or null.</summary>
	public partial class SavingChangesView : ReactiveWindow<SavingChangesViewModel>
	{
		public SavingChangesView()
		{
			InitializeComponent();
			this.WhenActivated(d => MessageTextBlock.Text = string.Format(Messages.MessageBox_DocumentClosing, ViewModel!.FileName));
		}

		private void SaveButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;

		private void DiscardButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;
	}
}
