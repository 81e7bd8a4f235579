namespace Desktop.Core.Services;

/// <summary>
/// The xdotool command of an X session (DISPLAY), which the Linux emulators drive.
/// </summary>
public interface IXdo
{
    /// <summary>
    /// Runs xdotool with <paramref name="arguments"/> and returns what it printed; a non-zero exit throws.
    /// </summary>
    string Run(params string[] arguments);
}
