using Runner.Core.Services.CommandExecutionService;

namespace Runner.Core.Models.ChatCommands;

public interface IChatCommand
{
    /// <summary>
    /// Шаблоны команд
    /// </summary>
    public List<CommandTemplate> CommandTemplates { get; }
    
    /// <summary>
    /// Стандартный текст появляющийся в строке команды при её выборе
    /// </summary>
    public string DefaultCommandText { get; }

    /// <summary>
    /// Метод для исполнения команды
    /// </summary>
    /// <param name="serviceForCommands">Класс сервиса доступный в команде</param>
    public Task Execute(ICommandExecutionService serviceForCommands);

    /// <summary>
    /// Computed on every read, so it returns the current time, not the time the command was created
    /// or run.
    /// </summary>
    public DateTime CommandTime => DateTime.Now;
}
