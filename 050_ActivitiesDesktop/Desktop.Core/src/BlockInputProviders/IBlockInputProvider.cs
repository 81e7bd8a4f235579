namespace Desktop.Core.BlockInputProviders;

/// <summary>
/// Keeps the user's mouse and keyboard out while a robot works.
/// </summary>
public interface IBlockInputProvider
{
    void Block();

    void UnBlock();

    /// <summary>
    /// Lets input through until the returned object is disposed; input that was blocked is then
    /// blocked again.
    /// </summary>
    IDisposable UnblockAndCreateBlocker();
}
