/*
 * Shows the view model's TextMessage in a text block that is looked up after the markup loads, and
 * binds it only while the control is active.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.ViewModels.Messages;
using System.Reactive;
using System.Reactive.Disposables;


namespace Runner.Controls;

public class SystemMessageBaloon : ReactiveUserControl<SystemMessageViewModel>
{
	internal TextBlock baloonTextBlock;

	public SystemMessageBaloon()
	{
		InitializeComponent();

		this.WhenActivated(d =>
        {
			this.OneWayBind(ViewModel, x => x.TextMessage, v => v.baloonTextBlock.Text).DisposeWith(d);
		});
	}

	/// <summary>
	/// With false, no markup is loaded, and the field stays null if no name scope is found.
	/// </summary>
	public void InitializeComponent(bool loadXaml = true)
    {
		if (loadXaml)
			AvaloniaXamlLoader.Load(this);

		baloonTextBlock = this.FindNameScope()?.Find<TextBlock>("baloonTextBlock");
	}
}
