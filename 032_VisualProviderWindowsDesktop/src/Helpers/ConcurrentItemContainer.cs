namespace Activities.Desktop.Core.Helpers;

/// <summary>
/// Holds the latest item one thread sets until another takes it; a newer item replaces an untaken one.
/// </summary>
public sealed class ConcurrentItemContainer<T> : IDisposable
{
    private readonly ManualResetEventSlim _hasData = new();
    private readonly object _lock = new();
    private T _item;

    public void SetData(T item)
    {
        lock (_lock)
        {
            _item = item;
            _hasData.Set();
        }
    }

    /// <summary>
    /// Whether an item came within <paramref name="millisecondsTimeout"/>.
    /// </summary>
    public bool WaitForData(int millisecondsTimeout) => _hasData.Wait(millisecondsTimeout);

    public T TakeData()
    {
        lock (_lock)
        {
            var item = _item;
            _item = default;
            _hasData.Reset();
            return item;
        }
    }

    public void Dispose() => _hasData.Dispose();
}
