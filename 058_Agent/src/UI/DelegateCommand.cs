/*
 * Adapts a parameterless action and an optional predicate to WPF's ICommand; the command parameter
 * is ignored, and with no predicate the command can always run.
 */
#nullable enable
namespace Agent.UI;

using System;
using System.Windows.Input;

public class DelegateCommand : ICommand
{
    private readonly Action _action;
    private readonly Func<bool>? _canExecute;

    public DelegateCommand(Action action, Func<bool>? canExecute = null)
    {
        _action = action ?? throw new ArgumentNullException(nameof(action));
        _canExecute = canExecute;
    }

    public void Execute(object? parameter) => _action.Invoke();

    public bool CanExecute(object? parameter) => _canExecute == null || _canExecute();

    public event EventHandler? CanExecuteChanged
    {
        // Handlers attach to CommandManager.RequerySuggested, so WPF re-evaluates CanExecute on
        // its own triggers.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }
}
