/*
 * Declares the language setting and its asynchronous save, the contract the view model depends on.
 */
namespace MiraLia.Settings;

public interface IConverterApplicationSettings
{
    Language Language { get; set; }

    Task SaveAsync(CancellationToken cancellationToken = default(CancellationToken));
}
