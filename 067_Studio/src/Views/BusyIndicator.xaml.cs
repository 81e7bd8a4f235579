using System.Windows.Controls;

namespace Studio.Views;

/// <summary>
/// Interaction logic for BusyIndicator.xaml
/// </summary>
public partial class BusyIndicator : UserControl
{
	/// <summary>
	/// Has no code-behind logic; the look is defined entirely in the XAML.
	/// </summary>
	public BusyIndicator()
	{
		InitializeComponent();
	}
}
