/*
 * Holds an image as either encoded bytes or a GDI+ Bitmap, whichever it was built from, and
 * serializes that one through data contracts. The Bitmap property decodes the bytes lazily and
 * caches the result, while Save writes the bytes unchanged or encodes the bitmap. Dispose releases
 * the bitmap, including one passed in by the caller, and the accessors and Save then throw
 * ObjectDisposedException.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;

namespace Images.Core;

[DataContract]
public sealed class Picture : IPicture, IDisposable
{
    [OnDeserialized]
    [Obsolete("Метод используется при десериализации.", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    private void OnDeserialized(StreamingContext b)
    {
        // Data contract deserialization skips constructors, so their null checks never run; this
        // check stands in for them.
        if (_bitmap is null && _rawImageData is null)
        {
            throw new InvalidOperationException($"Either '_bitmap' or '{nameof(RawImageData)}' must be present for {typeof(Picture)} deserialization.");
        }
    }

    /// <summary>
    /// Serialized under the public property's name and omitted when null.
    /// </summary>
    [DataMember(Name = $"{nameof(RawImageData)}", EmitDefaultValue = false, IsRequired = false)]
    private byte[]? _rawImageData;

    [DataMember(Name = $"{nameof(_bitmap)}", EmitDefaultValue = false, IsRequired = false)]
    private Bitmap? _bitmap;

    [IgnoreDataMember]
    private bool _disposed;

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public Picture(Bitmap bitmap)
    {
        System.ArgumentNullException.ThrowIfNull(bitmap);
        _bitmap = bitmap;
    }

    public Picture(byte[] rawImageData)
    {
        System.ArgumentNullException.ThrowIfNull(rawImageData);
        _rawImageData = rawImageData;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public Bitmap Bitmap 
    {
        get
        {
            ThrowIfDisposed();
            // Decodes the raw bytes on first access when the picture was built from bytes; the
            // decoded bitmap is kept and disposed together with the picture.
            if (_bitmap is null && _rawImageData is not null)
            {
                // The MemoryStream stays open because a GDI+ Bitmap needs its source stream for
                // its whole lifetime.
                _bitmap = new Bitmap(new MemoryStream(_rawImageData));
            }
            return _bitmap!;
        }
    } 

    /// <summary>
    /// The encoded bytes; null when the picture was built from a bitmap.
    /// </summary>
    public byte[] RawImageData
    {
        get
        {
            ThrowIfDisposed();
            return _rawImageData!;
        }
    }

    /// <summary>
    /// Сохранение в длительное хранилище.
    /// </summary>
    public void Save(string filePath)
    {
        ThrowIfDisposed();

        if (_rawImageData is not null)
        {
            File.WriteAllBytes(filePath, _rawImageData);
        }
        else if (_bitmap is not null && OperatingSystem.IsWindows())
        {
            _bitmap.Save(filePath);
        }
        else
        {
            // Reached only when neither form exists, for example a bitmap-only picture off
            // Windows.
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Сохранение потока данных.
    /// </summary>
    public void Save(Stream stream)
    {
        ThrowIfDisposed();

        if (_rawImageData is not null)
        {
            // The bytes are written as they are, so the stream receives the original encoding
            // rather than PNG.
            stream.Write(_rawImageData);
        }
        else if (_bitmap is not null && OperatingSystem.IsWindows())
        {
            _bitmap.Save(stream, ImageFormat.Png);
        }
        else
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Освобождает ресурсы, связанные с <see cref="Bitmap"/>.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        if (_bitmap is not null)
        {
            // The bitmap is disposed even when the caller supplied it, so ownership passes to this
            // picture.
            _bitmap.Dispose();
            _bitmap = null;
        }

        if (_rawImageData is not null)
        {
            _rawImageData = null;
        }

        _disposed = true;
    }

    private void ThrowIfDisposed()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
    }
}
