using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote;

public static class ObjectWriterExtensions
{
    public static Task WriteObjectAsync<T>(this IObjectWriter writer, Stream stream, T obj,
        CancellationToken cancellationToken = default)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        return writer.WriteObjectAsync(stream, obj, typeof(T), cancellationToken);
    }
}
