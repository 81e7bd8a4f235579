using System.Linq;
using ReactiveUI;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using VALVINOR.Logic.Params;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>The document of the step shown and the variables its property expressions can use.</summary>
	public partial class StepPropertiesPanelViewModel
	{
		private readonly ProjectScreenViewModel _screen;
		private Context _scriptContext = new();

		public ScriptDocumentViewModel? ScriptDocument => _screen.ActiveDocument;

		/// <summary>The active script's parameters and variables, with their default values; rebuilt for each step shown.</summary>
		public Context ScriptContext
		{
			get => _scriptContext;
			private set => this.RaiseAndSetIfChanged(ref _scriptContext, value);
		}

		private void OnStepChanged()
		{
			var context = new Context();
			if (ScriptDocument?.Script is { } script)
				foreach (var variable in script.Params.Cast<Variable>().Concat(script.Variables))
					context.Add(variable.Name, script.Name, DataElementType.Simple, variable.Type, variable.Value);
			ScriptContext = context;
			this.RaisePropertyChanged(nameof(ScriptDocument));
			this.RaisePropertyChanged(nameof(IsContextDisabled));
		}
	}
}
