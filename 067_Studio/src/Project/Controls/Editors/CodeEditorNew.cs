/*
 * A RoslynPad code editor control with four additions: scalable font size, moving focus on Tab or
 * Enter, a rename-variable dialog on Ctrl+R, and pasting clipboard text as a C# verbatim string
 * literal. FontScale is pinned to 1.0 unless IsFontScalingEnabled is set, and each FontScale
 * change re-coerces FontSize to the base size times the scale. When FontSize changes, the scroll
 * offsets of the template's ScrollViewer are rescaled so the same text stays in view. Update must
 * be called with a Roslyn host to initialize the editor's Roslyn features.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;

using VALVINOR.Engine;
using VALVINOR.Logic;

using ICSharpCode.AvalonEdit.Document;

using Microsoft.CodeAnalysis.CSharp.Syntax;

using Studio;
using Studio.Project.Commands;
using Studio.Project.Helpers;
using Studio.Settings;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;
using Studio.Views.Editors;

using DynamicData;

using RoslynPad.Editor;
using RoslynPad.Roslyn;

using CodeContractor.CodeAnalysis;

using GongSolutions.Wpf.DragDrop.Utilities;

using Microsoft.CodeAnalysis.Text;

using Ookii.Dialogs.Wpf;

using ReactiveUI;
using System.Reactive;
using Studio.Interactions;
using UI;

namespace Studio.Project.Controls.Editors
{
	public sealed class CodeEditorNew : RoslynCodeEditor
	{
		#region Static Fields

		/// <summary>
		/// Loaded once by the static constructor; instances use it only if it turns out to be an
		/// ImageSource.
		/// </summary>
		private static readonly object _contextActionsIconSource;
		/// <summary>
		/// Passed by Update to Initialize as its second argument.
		/// </summary>
		private static readonly string _tempPath;

		#endregion
		/// <summary>
		/// One command instance is shared by the context menu item and the Ctrl+Shift+V input
		/// binding.
		/// </summary>
		private readonly ICommand PasteAsLiteral;

		/// <summary>
		/// Clamp range for FontScale, applied only while font scaling is enabled.
		/// </summary>
		internal const double MinFontScale = 0.25;
		internal const double MaxFontScale = 8.0;
		private const double DefaultFontScale = 1.0;
		/// <summary>
		/// Step used by ScaleFont below 1.0; at or above 1.0 it uses double this value.
		/// </summary>
		private const double FontScaleSmallDelta = 0.125;
		private const double FontScaleLargeDelta = 0.25;
		/// <summary>
		/// Assigned in OnApplyTemplate. While it is null, a FontSize change skips the scroll
		/// adjustment.
		/// </summary>
		private ScrollViewer _scrollViewer;

		#region Dependency Properties
		public static readonly DependencyProperty TextProperty =
		DependencyProperty.Register(nameof(Text), typeof(string), typeof(CodeEditorNew),
			new PropertyMetadata((obj, args) =>
			{
				// Writes to the editor's text only when the value differs, so a binding echoing
				// back the current text does not replace the document again.
				var target = (ICSharpCode.AvalonEdit.TextEditor)obj;
				if (target.Text != args.NewValue as string)
				{
					target.Text = (string)args.NewValue;
				}
			}));

		/// <summary>
		/// Hides the base Text. Reads and writes go straight to base.Text, so setting it does not
		/// go through SetValue on TextProperty.
		/// </summary>
		public string Text
		{
			get => base.Text;
			set => base.Text = value;
		}
		#endregion

		public static readonly DependencyProperty ChangeFocusOnTabProperty =
			DependencyProperty.Register(nameof(ChangeFocusOnTab), typeof(bool), typeof(CodeEditorNew), new PropertyMetadata(false));
		public static readonly DependencyProperty ChangeFocusOnEnterProperty =
			DependencyProperty.Register(nameof(ChangeFocusOnEnter), typeof(bool), typeof(CodeEditorNew), new PropertyMetadata(false));

		public bool ChangeFocusOnTab
		{
			get => (bool)GetValue(ChangeFocusOnTabProperty);
			set => SetValue(ChangeFocusOnTabProperty, value);
		}
		public bool ChangeFocusOnEnter
		{
			get => (bool)GetValue(ChangeFocusOnEnterProperty);
			set => SetValue(ChangeFocusOnEnterProperty, value);
		}

		#region Custom Dependency Properties
		public static readonly DependencyProperty ScriptContextProperty =
			DependencyProperty.Register(nameof(ScriptContext), typeof(Context), typeof(CodeEditorNew), new PropertyMetadata(null));
		public static readonly DependencyProperty ScriptDocumentProperty =
			DependencyProperty.Register(nameof(ScriptDocument), typeof(ScriptDocumentViewModel), typeof(CodeEditorNew), new PropertyMetadata(null));
		public static readonly DependencyProperty EditableStepPropertyValueProperty =
			DependencyProperty.Register(nameof(EditableStepPropertyValue), typeof(StepPropertyValue), typeof(CodeEditorNew), new PropertyMetadata(null));
		public static readonly DependencyProperty IsFontScalingEnabledProperty =
			DependencyProperty.Register(nameof(IsFontScalingEnabled), typeof(bool), typeof(CodeEditorNew),
			new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsFontScalingEnabledPropertyChangedCallback));
		public static readonly DependencyProperty FontScaleProperty =
			DependencyProperty.Register(nameof(FontScale), typeof(double), typeof(CodeEditorNew),
			new FrameworkPropertyMetadata(DefaultFontScale, FrameworkPropertyMetadataOptions.Inherits, FontScalePropertyChangedCallback, FontScaleCoerceValueCallback));
		public static readonly DependencyProperty IsDocumentClosedProperty =
			DependencyProperty.Register(nameof(IsDocumentClosed), typeof(bool), typeof(CodeEditorNew), new PropertyMetadata(false));

		public Context ScriptContext
		{
			get
			{
				// Pulls the value from the binding source before reading, so the result reflects
				// the source even if the source raised no change notice.
				GetBindingExpression(ScriptContextProperty)?.UpdateTarget();

				return (Context)GetValue(ScriptContextProperty);
			}
			set => SetValue(ScriptContextProperty, value);
		}
		public ScriptDocumentViewModel ScriptDocument
		{
			get => (ScriptDocumentViewModel)GetValue(ScriptDocumentProperty);
			set => SetValue(ScriptDocumentProperty, value);
		}
		public StepPropertyValue EditableStepPropertyValue
		{
			get => (StepPropertyValue)GetValue(EditableStepPropertyValueProperty);
			set => SetValue(EditableStepPropertyValueProperty, value);
		}
		public bool IsFontScalingEnabled
		{
			get => (bool)GetValue(IsFontScalingEnabledProperty);
			set => SetValue(IsFontScalingEnabledProperty, value);
		}
		/// <summary>
		/// Re-coerces FontScale, so disabling scaling snaps the scale to 1.0 and enabling it
		/// restores the clamped base value.
		/// </summary>
		private static void IsFontScalingEnabledPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(FontScaleProperty);
		}
		public double FontScale
		{
			get => (double)GetValue(FontScaleProperty);
			set => SetValue(FontScaleProperty, value);
		}
		private static void FontScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.CoerceValue(FontSizeProperty);
		}
		private static object FontScaleCoerceValueCallback(DependencyObject d, object baseValue)
		{
			// For example, with scaling enabled 10 becomes 8.0 and 0.1 becomes 0.25; with scaling
			// disabled, any value becomes 1.0.
			return ((CodeEditorNew)d).IsFontScalingEnabled ? Math.Clamp((double)baseValue, MinFontScale, MaxFontScale) : DefaultFontScale;
		}
		private static void FontSizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not CodeEditorNew editor || editor._scrollViewer is not { } scrollViewer)
				return;

			// Ratio of the new effective size to the old one; for example, 12 to 18 gives 1.5,
			// which moves a vertical offset of 200 to 300.
			double scale = (double)e.NewValue / (double)e.OldValue;
			double verticalOffset = scrollViewer.VerticalOffset * scale;
			double horizontalOffset = scrollViewer.HorizontalOffset * scale;
			scrollViewer.ScrollToVerticalOffset(verticalOffset);
			scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
			return;
		}
		private static object FontSizeCoerceValueCallback(DependencyObject d, object baseValue)
		{
			var editor = (CodeEditorNew)d;
			// Effective size is the base size times the scale, for example 14 × 1.5 = 21. WPF
			// keeps the uncoerced base value, so later scale changes recompute from 14.
			return (double)baseValue * editor.FontScale;
		}
		public bool IsDocumentClosed
		{
			get => (bool)GetValue(IsDocumentClosedProperty);
			set => SetValue(IsDocumentClosedProperty, value);
		}
		#endregion

		#region Ctor's
		public CodeEditorNew() : base()
		{
			// This handler covers Ctrl+R rename and Ctrl with numpad plus or minus scaling.
			KeyDown += HandleKeyDown;
			// The command can run only while the clipboard holds text.
			PasteAsLiteral = new PasteAsLiteralCommand(PasteAsLiteralMethodAsync, CanExecuteCustomCommand);

			var contextMenu = new ContextMenu()
			{
				ItemsSource = new MenuItem[]
				{
					new() { Command = ApplicationCommands.Cut },
					new() { Command = ApplicationCommands.Copy },
					new() { Command = ApplicationCommands.Paste },
					new()
					{
						Command = PasteAsLiteral,
						Header = UIElements.PasteAsString_Header,
						Name = "PasteAsString",
						InputGestureText = UIElements.PasteAsString_KeyBinding,
					}
				}
			};

			ContextMenu = contextMenu;

			InputBindings.Add(new InputBinding(PasteAsLiteral, new KeyGesture(Key.V, ModifierKeys.Control | ModifierKeys.Shift, UIElements.PasteAsString_KeyBinding)));

			// Starting scale from settings. It stays coerced to 1.0 until IsFontScalingEnabled
			// becomes true, which may arrive later through inheritance.
			FontScale = ApplicationSettings.Default.CodeEditorFontScale;
			ToolTipColor = Brushes.White;

			if (_contextActionsIconSource is ImageSource contextActionsIcon)
			{
				ContextActionsIcon = contextActionsIcon;
			}
		}

		static CodeEditorNew()
		{
			// Runs once per type. The FontSize metadata override routes every FontSize change on
			// this class through FontScale coercion and the scroll rescale.
			_contextActionsIconSource = new ResourceDictionary() { Source = new Uri(@";component/Images/Glyphs.xaml", UriKind.RelativeOrAbsolute) }["CodeActionsBulb"];
			_tempPath = Path.GetTempPath();
			FontSizeProperty.OverrideMetadata(typeof(CodeEditorNew),
				new FrameworkPropertyMetadata(FontSizePropertyChangedCallback, FontSizeCoerceValueCallback));
		}
		#endregion

		#region Properties
		/// <summary>
		/// True only while scaling is enabled, a Ctrl key is held, and no completion window is
		/// open. This keeps Ctrl key and wheel input from scaling while the completion list is
		/// showing.
		/// </summary>
		private bool CanScaleFont
		{
			get
			{
				return IsFontScalingEnabled &&
						(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
						!IsCompletionWindowOpen;
			}
		}
		#endregion

		#region Public methods
		public void Update(IRoslynHost host, bool addContextActionsRenderer = true, bool processDiagnostics = true)
		{
			Initialize(host, _tempPath, addContextActionsRenderer, processDiagnostics);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// FindName returns null if the template has no part with this name, which leaves
			// scroll rescaling off.
			_scrollViewer = (ScrollViewer)Template.FindName("PART_ScrollViewer", this);
		}
		/// <summary>
		/// Builds a verbatim literal by doubling quotes; for example, a"b becomes @"a""b".
		/// </summary>
		internal static string ShieldingText(string text)
		{
			return "@\"" + text.Replace("\"", "\"\"") + "\"";
		}
		#endregion

		#region Private methods
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Only Ctrl alone with the numpad plus or minus keys, and only when CanScaleFont
			// holds.
			if (CanScaleFont &&
				e is { Key: Key.Add or Key.Subtract, KeyboardDevice.Modifiers: ModifierKeys.Control })
			{
				var increase = e.Key == Key.Add;
				ScaleFont(increase);
				e.Handled = true;
			}
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            if (CanScaleFont)
			{
				// A positive wheel delta, meaning the wheel is rolled away from the user, enlarges
				// the font.
				var increase = e.Delta > 0;
				ScaleFont(increase);
				e.Handled = true;
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			switch (e.Key)
			{
				case Key.Tab:
					if (ChangeFocusOnTab)
					{
						// Focus moves from the text area to the next element, and marking the
						// event handled keeps the Tab from being inserted.
						TextArea.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
						e.Handled = true;
					}
					break;
				case Key.Enter:
					// Only an unmodified Enter moves focus; Enter with any modifier goes on to the
					// editor.
					if (ChangeFocusOnEnter && e.KeyboardDevice.Modifiers == ModifierKeys.None)
					{
						TextArea.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
						e.Handled = true;
					}
					break;
			}
		}

		private async void HandleKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				// This path does not check CanScaleFont; while scaling is disabled, coercion still
				// holds FontScale at 1.0.
				case Key.Add or Key.Subtract when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
					var increase = e.Key == Key.Add;
					ScaleFont(increase);
                    e.Handled = true;
                    break;
                case Key.R when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
					// The step value comes from the explicit property, or failing that from
					// DataContext.
					var stepPropertyValue = EditableStepPropertyValue ?? DataContext as StepPropertyValue;
					if (ScriptDocument is { } && stepPropertyValue is { })
					{
						var identifierString = string.Empty;
						// Finds the identifier whose span intersects the caret. Roslyn's
						// TextSpan.IntersectsWith(int) includes the end position, so a caret just
						// after a name still selects it.
						var identifiers = CSharpCodeAnalyzer.FindIdentifierNames(Text);

						foreach (var item in identifiers)
						{
							var node = item.Span;
							if (node.IntersectsWith(CaretOffset))
							{
								identifierString = item.Identifier.ValueText;
								break;
							}
						}

						// An empty string means the caret is not on an identifier, and nothing is
						// renamed.
						if (identifierString.Length > 0)
						{
							var searchService = new VariableSearchService();

							var step = ScriptDocument.ScriptWalker.FindStepByStepPropertyValueInScript(stepPropertyValue);
							var context = await ScriptDocument.ContextManager.GetStepContextAsync(step);
							var viewModel = new RenameVariableViewModel(searchService, ScriptDocument, context, stepPropertyValue, identifierString);

							// Find returns the number of matches. The dialog is shown only when
							// something was found and renaming is allowed.
							var foundEntitiesCount = await viewModel.Find.Execute();

							if ((foundEntitiesCount > 0) && viewModel.CanRename)
							{
								var window = WindowHelper.CreateStyledDialog(this.GetWindow());
								window.Content = new RenameVariableView { ViewModel = viewModel };
								window.SizeToContent = SizeToContent.Height;
								window.Width = 500;
								window.Title = UIElements.RenameVariableView_Title;

								// ShowDialog returns a nullable bool; only true applies the
								// rename.
								var result = window.ShowDialog();
								if (result ?? false)
								{
									// The editor's text is replaced only when the editor sits
									// inside an ExpressionPropertyEditorView.
									var visualParent = this.GetVisualAncestor<ExpressionPropertyEditorView>();
									if (visualParent != null)
									{
										Text = searchService.ReplaceInText(Text, viewModel.NameOfEntityToRename, viewModel.NewEntityName);
									}
								}
							}
						}
					}

					// Ctrl+R is marked handled whether or not a rename took place.
					e.Handled = true;
					break;
			}
		}

		private void ScaleFont(bool increaseScale)
		{
			const double FontScaleBiggerDelta = FontScaleSmallDelta * 2;
			// Steps are 0.25 at or above 1.0 and 0.125 below it. From 1.0, increasing gives 1.25
			// and decreasing gives 0.875, and the opposite step from either value returns exactly
			// to 1.0.
			var deltaScale = FontScale switch
			{
				> 1.0 => FontScaleBiggerDelta,
				< 1.0 => FontScaleSmallDelta,
				_ => increaseScale ? FontScaleBiggerDelta : FontScaleSmallDelta
			};

			if (!increaseScale)
				deltaScale = -deltaScale;

			// The result is clamped by FontScaleCoerceValueCallback.
			FontScale = FontScale + deltaScale;
		}

		private async void PasteAsLiteralMethodAsync(object parameter)
		{
			// Pastes through the clipboard: the escaped text is placed on it, Paste inserts it,
			// and then the original text is put back. Without the final step, the clipboard would
			// keep the escaped form.
			var text = await SystemInteractions.GetClipboardText.Handle(Unit.Default);

			if (!string.IsNullOrEmpty(text))
			{
				var escapedText = ShieldingText(text);
				await SystemInteractions.CopyText.Handle(escapedText);
				Paste();
				await SystemInteractions.CopyText.Handle(text);
			}
		}

		/// <summary>
		/// Controls whether the context menu item and the Ctrl+Shift+V binding are enabled.
		/// </summary>
		private bool CanExecuteCustomCommand(object parameter) => Clipboard.ContainsText();
		#endregion
	}
}
