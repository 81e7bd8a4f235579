using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen;

namespace Studio.Views.ProjectScreen
{
	/// <summary>Asks for a step number; confirming closes it with true (only while the number is valid).</summary>
	public partial class GoToStepIndexView : ReactiveWindow<GoToStepIndexViewModel>
	{
		public GoToStepIndexView()
		{
			InitializeComponent();
			this.WhenActivated(d =>
			{
				HelpTextBlock.Text = string.Format(UIElements.GoToStepIndexView_HelpText_Format, ViewModel!.MaxIndex);
				this.Bind(ViewModel, vm => vm.IndexText, v => v.IndexTextBox.Text).DisposeWith(d);
				this.WhenAnyValue(v => v.ViewModel!.Index).Select(index => index != null).BindTo(this, v => v.ConfirmButton.IsEnabled).DisposeWith(d);
				IndexTextBox.Focus();
			});
		}

		private void ConfirmButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;
	}
}
