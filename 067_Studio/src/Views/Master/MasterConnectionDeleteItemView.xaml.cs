/*
 * Wires this saved master connection item's remove button so a click runs the remove-credentials
 * command of the connect panel in the same window, passing this item's view model.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ReactiveUI;
using UI;

namespace Studio.Views.Master;

public partial class MasterConnectionDeleteItemView
{
	public MasterConnectionDeleteItemView()
	{
		InitializeComponent();
		
		this.WhenActivated(d =>
		{
			// The click is marked handled before the command runs, and clicks while no view model
			// is set are dropped; the target panel is looked up once, when the view activates.
			RemoveButton.Events().Click
				.Do(args => args.Handled = true)
				.Select(_ => ViewModel)
				.WhereNotNull()
				.InvokeCommand(this.GetWindow().FindVisualChild<MasterConnectPanelView>(), 
					v => v.ViewModel.RemoveSavedMasterCredentialsCommand)
				.DisposeWith(d);
		});
	}
}
