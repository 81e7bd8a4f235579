using System.Windows.Input;

namespace Studio.Project.Commands
{
	/// <summary>The code editors' "paste as string literal" menu command (re-queried with WPF's command manager).</summary>
	internal sealed class PasteAsLiteralCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Func<object, bool> _canExecute;

		public PasteAsLiteralCommand(Action<object> execute, Func<object, bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler? CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object? parameter) => _canExecute(parameter!);

		public void Execute(object? parameter) => _execute(parameter!);
	}
}
