/*
 * Extension methods for SignalR hub connections. SafeInvokeAsync turns a failed HubConnection call
 * into a returned exception, with null meaning success, so callers branch instead of catching. The
 * IHubConnection overloads pack zero to four arguments into an object array and pass it to the
 * connection's InvokeCoreAsync, SendCoreAsync or On members, so each family makes its real call in
 * one place. The On overloads turn typed handlers into callbacks over an object array, casting
 * each argument by position to the type announced in the parameter type array.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ObsaNex.MasterConnection.Helpers;

namespace ObsaNex.MasterConnection.Extensions;

public static class HubConnectionExtensions
{
    /// <summary>
    /// Awaits the call and returns null on success; any exception, cancellation and a missing hub
    /// method included, is logged as a warning and returned instead of thrown.
    /// </summary>
    public static async Task<Exception> SafeInvokeAsync(this HubConnection connection, string methodName, object parameter,
        ILogger logger, CancellationToken cancellationToken = default)
    {
        try
        {
            await connection.InvokeAsync(methodName, parameter, cancellationToken);
            return null;
        }
        catch (Exception e)
        {
            logger.LogWarning(e, "Error during signalR ");
            return e;
        }
    }
    public static async Task<Exception> SafeInvokeAsync(this HubConnection connection, string methodName, object parameter1, object parameter2,
        ILogger logger, CancellationToken cancellationToken = default)
    {
        try
        {
            await connection.InvokeAsync(methodName, parameter1, parameter2, cancellationToken);
            return null;
        }
        catch (HubException ex) when (PersistentInvoker.IsMethodMissingException(ex))
        {
            // A missing hub method is returned without a log entry, unlike in the one-argument
            // overload, so the caller decides how to report it; PersistentInvoker recognizes it by
            // message text.
            return ex;
        }
        catch (Exception e)
        {
            logger.LogWarning(e, "Error during signalR ");
            return e;
        }
    }

    /// <summary>
    /// Zero-argument form; Array.Empty reuses one cached empty array. Each typed overload ends in
    /// the object-array overload below.
    /// </summary>
    public static Task<TResult> InvokeAsync<TResult>(this IHubConnection hubConnection, string methodName,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync<TResult>(hubConnection, methodName, Array.Empty<object>(), cancellationToken);
    }

    public static Task<TResult> InvokeAsync<TResult>(this IHubConnection hubConnection, string methodName, object arg1,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync<TResult>(hubConnection, methodName, new object[] { arg1 }, cancellationToken);
    }

    public static Task<TResult> InvokeAsync<TResult>(this IHubConnection hubConnection, string methodName, object arg1,
        object arg2, CancellationToken cancellationToken = default)
    {
        return InvokeAsync<TResult>(hubConnection, methodName, new object[] { arg1, arg2 }, cancellationToken);
    }

    /// <summary>
    /// Invokes a hub method Methods on the server using the specified name and returns a <see cref="Task{TResult}"/> that represents
    /// the result of the invocation.
    /// </summary>
    /// <typeparam name="TResult">The expected return type of the hub method.</typeparam>
    /// <param name="hubConnection">The <see cref="IHubConnection" />.</param>
    /// <param name="methodName">The name of the hub method to invoke.</param>
    /// <param name="args">The arguments used to invoke the hub method.</param>
    /// <param name="cancellationToken">
    /// A <see cref="CancellationToken"/> used to cancel the invocation.
    /// </param>
    public static Task<TResult> InvokeAsync<TResult>(this IHubConnection hubConnection, string methodName, object[] args,
        CancellationToken cancellationToken = default)
    {
        // Only the connection is checked; a null methodName or args goes on to InvokeCore
        // unchanged.
        ArgumentNullException.ThrowIfNull(hubConnection);

        return InvokeCore<TResult>(hubConnection, methodName, args, cancellationToken);
    }

    /// <summary>
    /// Result-less invocations still wait for the server method to complete; they pass
    /// typeof(object) as the return type and discard whatever comes back.
    /// </summary>
    public static Task InvokeAsync(this IHubConnection hubConnection, string methodName,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync(hubConnection, methodName, Array.Empty<object>(), cancellationToken);
    }

    public static Task InvokeAsync(this IHubConnection hubConnection, string methodName, object arg1,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync(hubConnection, methodName, new object[] { arg1 }, cancellationToken);
    }

    public static Task InvokeAsync(this IHubConnection hubConnection, string methodName, object arg1, object arg2,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync(hubConnection, methodName, new object[] { arg1, arg2 }, cancellationToken);
    }

    /// <summary>
    /// This is the only three-argument overload; neither the typed-result nor the send family has
    /// one.
    /// </summary>
    public static Task InvokeAsync(this IHubConnection hubConnection, string methodName, object arg1, object arg2, object arg3,
        CancellationToken cancellationToken = default)
    {
        return InvokeAsync(hubConnection, methodName, new object[] { arg1, arg2, arg3 }, cancellationToken);
    }

    /// <summary>
    /// Invokes a hub method on the server using the specified name and returns a <see cref="Task"/> that represents the invocation.
    /// </summary>
    /// <param name="hubConnection">The <see cref="IHubConnection" />.</param>
    /// <param name="methodName">The name of the hub method to invoke.</param>
    /// <param name="args">The arguments used to invoke the hub method.</param>
    /// <param name="cancellationToken">
    /// A <see cref="CancellationToken"/> used to cancel the invocation.
    /// </param>
    public static Task InvokeAsync(this IHubConnection hubConnection, string methodName, object[] args,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.InvokeCoreAsync(methodName, typeof(object), args, cancellationToken);
    }

    /// <summary>
    /// The SendAsync forms use SendCoreAsync, which completes once the message is sent and does not
    /// wait for the server method to run or return anything.
    /// </summary>
    public static Task SendAsync(this IHubConnection hubConnection, string methodName, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.SendCoreAsync(methodName, Array.Empty<object>(), cancellationToken);
    }

    public static Task SendAsync(this IHubConnection hubConnection, string methodName, object arg1,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.SendCoreAsync(methodName, new object[] { arg1 }, cancellationToken);
    }

    public static Task SendAsync(this IHubConnection hubConnection, string methodName, object arg1, object arg2, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.SendCoreAsync(methodName, new object[] { arg1, arg2 }, cancellationToken);
    }

    /// <summary>
    /// Invokes a hub method on the server without waiting for a response.
    /// </summary>
    /// <param name="hubConnection">The <see cref="IHubConnection" />.</param>
    /// <param name="methodName">The name of the hub method to invoke.</param>
    /// <param name="args">The arguments used to invoke the hub method.</param>
    /// <param name="cancellationToken">
    /// A <see cref="CancellationToken"/> used to cancel the invocation.
    /// </param>
    public static Task SendAsync(this IHubConnection hubConnection, string methodName, object[] args,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.SendCoreAsync(methodName, args, cancellationToken);
    }
    /// <summary>
    /// Synchronous handlers: the empty type array tells the connection to expect no arguments, and
    /// the wrapper ignores the array it receives.
    /// </summary>
    public static IDisposable On(this IHubConnection hubConnection, string methodName, Action handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, Array.Empty<Type>(), parameters => handler());
    }

    public static IDisposable On<T1>(this IHubConnection hubConnection, string methodName, Action<T1> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        // The type array and the casts must stay in step, because args[0] is deserialized as T1
        // and then cast to T1; adding a parameter means extending both.
        return hubConnection.On(methodName, new[] { typeof(T1) }, args => handler((T1)args[0]));
    }

    public static IDisposable On<T1, T2>(this IHubConnection hubConnection, string methodName, Action<T1, T2> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2) }, args => handler((T1)args[0], (T2)args[1]));
    }

    public static IDisposable On<T1, T2, T3>(this IHubConnection hubConnection, string methodName, Action<T1, T2, T3> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2), typeof(T3) },
            args => handler((T1)args[0], (T2)args[1], (T3)args[2]));
    }

    public static IDisposable On<T1, T2, T3, T4>(this IHubConnection hubConnection, string methodName,
        Action<T1, T2, T3, T4> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) },
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3]));
    }
    /// <summary>
    /// Asynchronous handlers: the lambda returns the handler's Task, so overload resolution prefers
    /// the private Func&lt;object[], Task&gt; overload, and the connection gets that task rather
    /// than a completed one.
    /// </summary>
    public static IDisposable On(this IHubConnection hubConnection, string methodName, Func<Task> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, Array.Empty<Type>(), _ => handler());
    }

    public static IDisposable On<T1>(this IHubConnection hubConnection, string methodName, Func<T1, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1) }, args => handler((T1)args[0]));
    }

    public static IDisposable On<T1, T2>(this IHubConnection hubConnection, string methodName, Func<T1, T2, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2) }, args => handler((T1)args[0], (T2)args[1]));
    }

    public static IDisposable On<T1, T2, T3>(this IHubConnection hubConnection, string methodName, Func<T1, T2, T3, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2), typeof(T3) },
            args => handler((T1)args[0], (T2)args[1], (T3)args[2]));
    }

    public static IDisposable On<T1, T2, T3, T4>(this IHubConnection hubConnection, string methodName,
        Func<T1, T2, T3, T4, Task> handler)
    {
        ArgumentNullException.ThrowIfNull(hubConnection);

        return hubConnection.On(methodName, new[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) },
            args => handler((T1)args[0], (T2)args[1], (T3)args[2], (T4)args[3]));
    }
    /// <summary>
    /// Adapts a synchronous handler. The handler is passed as the state object and cast back inside
    /// a callback that captures nothing; the callback runs it and then reports a completed task.
    /// </summary>
    private static IDisposable On(this IHubConnection hubConnection, string methodName, Type[] parameterTypes, Action<object[]> handler)
    {
        return hubConnection.On(methodName, parameterTypes, (parameters, state) =>
        {
            ((Action<object[]>)state)(parameters);
            return Task.CompletedTask;
        }, handler);
    }

    /// <summary>
    /// Adapts an asynchronous handler the same way, but returns the handler's own task so the
    /// connection can await it.
    /// </summary>
    private static IDisposable On(this IHubConnection hubConnection, string methodName, Type[] parameterTypes, Func<object[], Task> handler)
    {
        return hubConnection.On(methodName, parameterTypes, (parameters, state) =>
        {
            return ((Func<object[], Task>)state)(parameters);
        }, handler);
    }
    /// <summary>
    /// Asks the connection to deserialize the result as TResult and then unboxes or casts it. A
    /// null result cast to a value type such as int throws NullReferenceException, while a
    /// reference type gives null. ConfigureAwait(false) keeps the continuation off the caller's
    /// context.
    /// </summary>
    internal static async Task<TResult> InvokeCore<TResult>(IHubConnection hubConnection, string methodName, object[] args, CancellationToken cancellationToken)
    {
        return (TResult)await hubConnection.InvokeCoreAsync(methodName, typeof(TResult), args, cancellationToken).ConfigureAwait(false);
    }
}
