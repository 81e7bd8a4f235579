using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace Studio.ViewModels.Master
{
	/// <summary>The name a Master connection is saved under; Apply runs once a name is entered.</summary>
	public class MasterConnectNameViewModel : ReactiveObject
	{
		private string _name = string.Empty;

		public MasterConnectNameViewModel()
		{
			Apply = ReactiveCommand.Create(() => { }, this.WhenAnyValue(x => x.Name).Select(name => !string.IsNullOrWhiteSpace(name)));
		}

		public string Name
		{
			get => _name;
			set => this.RaiseAndSetIfChanged(ref _name, value);
		}

		public ReactiveCommand<Unit, Unit> Apply { get; }
	}
}
