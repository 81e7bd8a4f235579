using System;
using System.Threading;
using System.Threading.Tasks;

namespace Activities.Web.Core.CoreBrowsers;

/// <summary>
///     Класс тасков
/// </summary>
public static class TaskExtensions
{
    /// <summary>
    ///     Обработать таск синхронно с возвратом результата. Не использовать в распределенном UiPath ресурсе!
    /// </summary>
    /// <param name="task">Таск</param>
    /// <typeparam name="T">Тип возвращаемого значения таска</typeparam>
    /// <returns>Резултат таска</returns>
    public static T GetTaskResultSync<T>(this Task<T> task)
    {
        var resetEvent = new ManualResetEventSlim();
        System.Runtime.ExceptionServices.ExceptionDispatchInfo exception = null;
        var returnValue = default(T);
        Task.Run(async () =>
        {
            try
            {
                returnValue = await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // ExceptionDispatchInfo keeps the original stack trace when the exception is
                // rethrown on the waiting thread.
                exception = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
            }
            finally
            {
                // Set in finally so the waiter is released on both success and failure.
                resetEvent.Set();
            }
        });
        resetEvent.Wait();
        // The original exception is rethrown unwrapped, not as an AggregateException.
        exception?.Throw();
        return returnValue;
    }

    /// <summary>
    ///     Обработать таск синхронно. Не использовать в распределенном UiPath ресурсе!
    /// </summary>
    /// <param name="task">Таск</param>
    public static void TaskRunSync(this Task task)
    {
        var resetEvent = new ManualResetEventSlim();
        System.Runtime.ExceptionServices.ExceptionDispatchInfo exception = null;
        Task.Run(async () =>
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                exception = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
            }
            finally
            {
                resetEvent.Set();
            }
        });
        resetEvent.Wait();
        exception?.Throw();
    }
}
