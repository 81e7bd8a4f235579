/*
 * Contracts for turning raw PDF bytes into a document, then pulling out its embedded images or
 * rendering its pages as disposable images that can each be saved to a stream.
 */
using System;
using Core;
using Core.Models;
using Core.XML;
using System.IO;
using UglyToad.PdfPig.Content;

namespace Activities.PDF.Core
{
    public interface IPdfDocument
    {
        IPdfImage[] GetImages();
        IPdfImage[] GetImages(int pageIndex);

        IPdfImage[] ConvertPagesToImages(ImageRenderOptions options);
        IPdfImage ConvertPageToImages(ImageRenderOptions options, int pageIndex);
    }

    public interface IPdfImage : IDisposable
    {
        void Save(Stream stream, FormatImageType imageType);
    }

    public interface IPdfReader
    {
        IPdfDocument Read(byte[] data);
    }
}
