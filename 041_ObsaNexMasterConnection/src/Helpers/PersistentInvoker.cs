/*
 * Wraps a SignalR HubConnection with three ways to handle failed calls. InvokeAndForget starts a
 * call without awaiting it and, if it fails for any reason other than a missing hub method,
 * appends it to InvokeQueue; InvokeAllNotInvokedMethods later replays that queue in order.
 * PersistInvokeAsync retries a failed call every five seconds until it succeeds or its token is
 * cancelled, and InvokeOrDefault turns any failure into a default value. A missing hub method on
 * the first attempt is not retried. ChangeConnection swaps the connection used from then on.
 */
namespace ObsaNex.MasterConnection.Helpers;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

public sealed class PersistentInvoker
{
    /// <summary>
    /// Text that IsMethodMissingException looks for anywhere in a HubException message, ignoring
    /// case.
    /// </summary>
    private const string HubMethodNotExist = "HubException: Method does not exist";
    private HubConnection _connection;
    private readonly ILogger _logger;
    /// <summary>
    /// Fixed pause after each failed attempt in both TryToInvoke loops; the pause does not observe
    /// the token.
    /// </summary>
    private readonly TimeSpan _delayBetweenTries = TimeSpan.FromSeconds(5);

    /// <summary>
    /// A ConcurrentQueue because InvokeAndForget continuations can enqueue while another caller is
    /// draining the queue.
    /// </summary>
    public ConcurrentQueue<InvokeParameters> InvokeQueue { get; }

    public PersistentInvoker(HubConnection connection, ILogger logger = null)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        _logger = logger ?? NullLogger.Instance;

        InvokeQueue = new ConcurrentQueue<InvokeParameters>();
    }

    /// <summary>
    /// Affects only calls made afterwards; queued items replay on the new connection, and a running
    /// retry loop uses it on its next attempt because it reads the field on each pass.
    /// </summary>
    public void ChangeConnection(HubConnection connection)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
    }
    public void InvokeAndForget(string name, params object[] parameters)
    {
        _connection
            .InvokeCoreAsync(name, parameters)
            .ContinueWith(tryPosting =>
            {
                // Exception is an AggregateException, and only the first HubException among its
                // inner exceptions is tested. Example: a missing-method HubException is logged and
                // dropped, while a connection error is queued with the same name and arguments. A
                // cancelled call has no Exception, so it is neither logged nor queued.
                if (tryPosting.Exception?
                        .InnerExceptions?
                        .OfType<HubException>()
                        .FirstOrDefault() is { } ex &&
                    IsMethodMissingException(ex))
                {
                    _logger.LogError(ex, "Method not exists: {name}", name);
                }
                else if (tryPosting.Exception != null)
                {
                    InvokeQueue.Enqueue(new InvokeParameters {Name = name, Parameters = parameters});
                }
            });
    }

    /// <summary>
    /// Replays queued calls in order and returns true once the queue is empty. Each item is peeked,
    /// invoked and only then dequeued, so a failing call stays at the head. The first failure stops
    /// the loop, is logged at debug level and gives false, which leaves that item and all items
    /// after it for the next replay.
    /// </summary>
    public async Task<bool> InvokeAllNotInvokedMethods()
    {
        try
        {
            while (!InvokeQueue.IsEmpty)
            {
                // TryPeek fails only if the queue was emptied after the IsEmpty check, and the
                // result is then false.
                if (!InvokeQueue.TryPeek(out var invokeParameters))
                    return false;
                
                await _connection.InvokeCoreAsync(invokeParameters.Name, invokeParameters.Parameters);
                InvokeQueue.TryDequeue(out _);
            }

            return true;
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Cannot invoke all not invoked methods");
        }

        return false;
    }
    
    /// <summary>
    /// Tries the call once. A missing method is logged and rethrown; any other failure hands the
    /// call to TryToInvoke, so this task finishes only when the call has succeeded or the token is
    /// cancelled.
    /// </summary>
    public async Task PersistInvokeAsync(string name, CancellationToken token = default, params object[] parameters)
    {
        try
        {
            await _connection.InvokeCoreAsync(name, parameters, token);
        }
        catch (HubException ex) when (IsMethodMissingException(ex))
        {
            _logger.LogError(ex, "Method not exists: {name}", name);
            throw;
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Cannot invoke remote method");
            var invokeParams = new InvokeParameters {Name = name, Parameters = parameters};
            await TryToInvoke(invokeParams, token);
        }
    }

    /// <summary>
    /// Retry loop: it checks the token, tries the call on the current connection and, after any
    /// failure, waits five seconds before trying again. Every exception is caught here, a missing
    /// hub method included, so only cancellation ends the loop without success. A cancellation
    /// during an attempt or a pause is noticed at the next check, after the current pause ends.
    /// </summary>
    private async Task TryToInvoke(InvokeParameters invokeParameters, CancellationToken token = default)
    {
        bool success = false;
        do
        {
            if (token.IsCancellationRequested)
                throw new OperationCanceledException();
            try
            {
                await _connection.InvokeCoreAsync(invokeParameters.Name, invokeParameters.Parameters, token);
                success = true;
            }
            catch (Exception e)
            {
                await Task.Delay(_delayBetweenTries);
                _logger.LogDebug(e, "Cannot invoke remote method");
            }
        } while (!success);
    }
    
    /// <summary>
    /// Typed counterpart of PersistInvokeAsync; the value comes from whichever attempt succeeds
    /// first.
    /// </summary>
    public async Task<T> PersistInvokeAsync<T>(string name, CancellationToken token = default, params object[] parameters)
    {
        try
        {
            return await _connection.InvokeCoreAsync<T>(name, parameters, token);
        }
        catch (HubException ex) when (IsMethodMissingException(ex))
        {
            _logger.LogError(ex, "Method not exists: {name}", name);
            throw;
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Cannot invoke remote method");
            var invokeParams = new InvokeParameters {Name = name, Parameters = parameters};
            return await TryToInvoke<T>(invokeParams, token);
        }
    }
    /// <summary>
    /// The loop condition stays true, so the loop ends only by returning a result or by throwing on
    /// cancellation; the throw after it gives the method a final statement, since C# requires every
    /// path to return or throw.
    /// </summary>
    private async Task<T> TryToInvoke<T>(InvokeParameters invokeParameters, CancellationToken token = default)
    {
        bool success = false;
        do
        {
            if (token.IsCancellationRequested)
                throw new OperationCanceledException();
            try
            {
                return await _connection.InvokeCoreAsync<T>(invokeParameters.Name, invokeParameters.Parameters, token);
            }
            catch (Exception e)
            {
                await Task.Delay(_delayBetweenTries);
                _logger.LogDebug(e, "Cannot invoke remote method");
            }
        } while (!success);

        throw new Exception("Not reachable part of code has been reached");
    }
    
    /// <summary>
    /// A single attempt with no retry: a missing method is logged as an error and any other failure
    /// at debug level, and both return defaultValue. Because defaultValue and token come before
    /// params, callers must pass both before any hub arguments.
    /// </summary>
    public async Task<T> InvokeOrDefault<T>(string name, T defaultValue = default, CancellationToken token = default, params object[] parameters)
    {
        try
        {
            return await _connection.InvokeCoreAsync<T>(name, parameters, token);
        }
        catch (HubException ex) when (IsMethodMissingException(ex))
        {
            _logger.LogError(ex, "Method not exists: {name}", name);
            return defaultValue;
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Cannot invoke remote method");
            return defaultValue;
        }
    }
    
    /// <summary>
    /// Case-insensitive substring test under the current culture; a HubException with any other
    /// message counts as an ordinary failure and is retried or queued.
    /// </summary>
    public static bool IsMethodMissingException(HubException ex)
        => ex.Message.Contains(HubMethodNotExist, StringComparison.CurrentCultureIgnoreCase);
}
