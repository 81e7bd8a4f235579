using ReactiveUI;
using Studio.Project.Helpers;

namespace Studio.Project.Controls.Properties
{
	/// <summary>Hosts the value editor of a step property: the view is found from the contract by PropertyViewLocator.</summary>
	public class ViewModelViewHostProperties : ViewModelViewHost
	{
		public ViewModelViewHostProperties() => ViewLocator = new PropertyViewLocator();
	}
}
