/*
 * Disposable host that takes a function call as a JSON string and asynchronously returns a string
 * reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS1591
namespace Activities.Web.Core.Rpc
{
    public interface INativeMessagingHost : IDisposable
    {
        Task<string> ExecuteFunctionAsync(string functionJson, CancellationToken cancellationToken = default);
    }
}
