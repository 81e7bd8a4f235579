using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Studio.LocalizationUI;
using Studio.ViewModels.Editors;

namespace Studio.Views.Editors
{
	/// <summary>Edits one argument of the arguments editor: key, type, value expression, description, required.</summary>
	public class ArgumentItemEditorWindow : Window
	{
		public ArgumentItemEditorWindow()
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ShowInTaskbar = false;
			var panel = new StackPanel { Margin = new Thickness(8), MinWidth = 360 };
			AddField(panel, UIElements.ExpressionArgumentsEditor_Key, nameof(ExpressionArgumentViewModel.Name));
			AddField(panel, UIElements.ExpressionArgumentsEditor_Type, nameof(ExpressionArgumentViewModel.Type));
			AddField(panel, UIElements.ExpressionArgumentsEditor_Value, nameof(ExpressionArgumentViewModel.Value));
			AddField(panel, UIElements.ExpressionArgumentsEditor_Description, nameof(ExpressionArgumentViewModel.Description));
			var required = new CheckBox { Content = UIElements.ExpressionArgumentsEditor_IsRequired, Margin = new Thickness(0, 4, 0, 4) };
			required.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(ExpressionArgumentViewModel.IsRequired)));
			panel.Children.Add(required);
			var ok = new Button { Content = UIElements.ExpressionArgumentsEditor_OK_Button, IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
			ok.Click += (_, _) => DialogResult = true;
			panel.Children.Add(ok);
			Content = panel;
		}

		public ExpressionArgumentViewModel? ViewModel
		{
			get => DataContext as ExpressionArgumentViewModel;
			set => DataContext = value;
		}

		private static void AddField(Panel panel, string label, string path)
		{
			panel.Children.Add(new Label { Content = label });
			var box = new TextBox();
			box.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			panel.Children.Add(box);
		}
	}
}
