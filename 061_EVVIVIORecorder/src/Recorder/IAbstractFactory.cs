namespace EVVIVIO.Recorder
{
    /// <summary>
    /// Creates a new <typeparamref name="T"/> on each call.
    /// </summary>
    public interface IAbstractFactory<out T>
    {
        T Create();
    }
}
