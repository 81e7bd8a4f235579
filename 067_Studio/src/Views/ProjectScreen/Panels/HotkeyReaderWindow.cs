using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Studio.LocalizationUI;
using VALVINOR.Core.OperatingSystem;

namespace Studio.Views.ProjectScreen.Tools
{
	/// <summary>
	/// Reads one keyboard shortcut: the keys pressed together (modifiers first) are shown; OK keeps them in HotKeyData,
	/// Retry clears them. HotKeyData stays null when the window is closed otherwise.
	/// </summary>
	public class HotkeyReaderWindow : Window
	{
		private readonly TextBox _keysTextBox;
		private HotkeyArguments? _read;

		public HotkeyReaderWindow()
		{
			HotKeyData = null;
			Title = UIElements.PropertiesPanelControl_HotkeyReaderWindow_Title;
			SizeToContent = SizeToContent.WidthAndHeight;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ResizeMode = ResizeMode.NoResize;

			_keysTextBox = new TextBox { IsReadOnly = true, MinWidth = 250, Margin = new Thickness(10), Text = UIElements.PropertiesPanelControl_HotkeyReaderWindow_Watermark };
			_keysTextBox.PreviewKeyDown += ReadKeys;
			var retry = new Button { Content = UIElements.PropertiesPanelControl_HotkeyReaderWindow_Retry, Margin = new Thickness(5), MinWidth = 80 };
			retry.Click += (_, _) =>
			{
				_read = null;
				_keysTextBox.Text = UIElements.PropertiesPanelControl_HotkeyReaderWindow_Watermark;
				_keysTextBox.Focus();
			};
			var ok = new Button { Content = UIElements.PropertiesPanelControl_HotkeyReaderWindow_OK, Margin = new Thickness(5), MinWidth = 80, IsDefault = false };
			ok.Click += (_, _) =>
			{
				HotKeyData = _read;
				DialogResult = _read != null;
			};
			var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { retry, ok } };
			Content = new StackPanel { Children = { _keysTextBox, buttons } };
			Loaded += (_, _) => _keysTextBox.Focus();
		}

		/// <summary>The shortcut the last reader window accepted, null when none was.</summary>
		public static HotkeyArguments? HotKeyData { get; private set; }

		private void ReadKeys(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			var key = e.Key == Key.System ? e.SystemKey : e.Key;
			var keys = new List<string>();
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) keys.Add("Ctrl");
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)) keys.Add("Alt");
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) keys.Add("Shift");
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Windows)) keys.Add("Win");
			if (key is not (Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt or Key.RightAlt or Key.LeftShift or Key.RightShift or Key.LWin or Key.RWin))
				keys.Add(key.ToString());
			_read = new HotkeyArguments { Keys = keys };
			_keysTextBox.Text = _read.ToString();
		}
	}
}
