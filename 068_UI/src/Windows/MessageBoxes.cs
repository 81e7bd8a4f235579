using System.Windows;

namespace UI.Windows;

/// <summary>
/// The program's message boxes: an owner window (or none), the text, a caption and the buttons; error boxes carry the
/// error image and may add details below the message.
/// </summary>
public static class MessageBoxes
{
    public static MessageBoxResult Show(Window? owner, string message, string caption = "", MessageBoxButton button = MessageBoxButton.OK) =>
        Show(owner, message, caption, button, MessageBoxImage.None);

    public static MessageBoxResult ShowError(this Window? owner, string message, string caption = "", string details = "", bool showDetails = true) =>
        Show(owner, showDetails && !string.IsNullOrEmpty(details) ? message + Environment.NewLine + Environment.NewLine + details : message,
            caption, MessageBoxButton.OK, MessageBoxImage.Error);

    public static MessageBoxResult ShowError(Window? owner, MessageBoxButton button, string message, string caption) =>
        Show(owner, message, caption, button, MessageBoxImage.Error);

    public static MessageBoxResult ShowError(MessageBoxButton button, string message, string caption) =>
        Show(null, message, caption, button, MessageBoxImage.Error);

    private static MessageBoxResult Show(Window? owner, string message, string caption, MessageBoxButton button, MessageBoxImage image) =>
        owner is null
            ? MessageBox.Show(message ?? string.Empty, caption ?? string.Empty, button, image)
            : MessageBox.Show(owner, message ?? string.Empty, caption ?? string.Empty, button, image);
}
