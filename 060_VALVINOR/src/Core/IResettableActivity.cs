namespace VALVINOR.Core
{
    /// <summary>
    /// An activity that keeps state between runs of its step (e.g. a loop's counter) and can
    /// return to its initial state.
    /// </summary>
    public interface IResettableActivity
    {
        void Reset();
    }
}
