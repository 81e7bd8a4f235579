namespace Activities.Desktop.Core.Helpers
{
    public static class TimeoutHelper
    {
        /// <summary>
        /// Calls <paramref name="function"/> until <paramref name="isDone"/> accepts its result or
        /// <paramref name="timeout"/> has passed (at least one call); gives whether it was accepted and the last result.
        /// </summary>
        public static async Task<(bool, T)> DoWithTimeoutAsync<T>(Func<Task<T>> function, Func<T, bool> isDone, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            T result;
            do
            {
                result = await function().ConfigureAwait(false);
                if (isDone(result))
                    return (true, result);
            }
            while (DateTime.UtcNow < end);
            return (false, result);
        }
    }
}
