using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Runner.Core.Contacts.Visual
{
    /// <summary>
    /// Contact icons: a placeholder colour and letters, or the image file a style names.
    /// </summary>
    public static class IconHelper
    {
        private static readonly string[] Colors = { "#4A90E2", "#50E3C2", "#B8E986", "#F5A623", "#D0021B", "#9013FE", "#417505", "#8B572A" };
        private static readonly Random Random = new();

        public static string[] GetArrayColors() => Colors;

        /// <summary>
        /// The colour table as small solid PNG swatches, in the same order, for the icon background pickers.
        /// </summary>
        public static byte[][] GetArrayByteColors() => Colors.Select(SolidPng).ToArray();

        private static byte[] SolidPng(string color)
        {
            const int size = 24, row = 1 + size * 3;
            var rgb = Convert.FromHexString(color.TrimStart('#'));
            var raw = new byte[size * row];
            for (var i = 0; i < size * size; i++)
                rgb.CopyTo(raw, i / size * row + 1 + i % size * 3);
            using var idat = new MemoryStream();
            using (var zlib = new ZLibStream(idat, CompressionLevel.Optimal))
                zlib.Write(raw);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, size);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
            header[8] = 8; // bit depth; colour type 2 (RGB) follows
            header[9] = 2;
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            stream.Write(number);
            stream.Write(chunk);
            var crc = 0xFFFFFFFFu;
            foreach (var b in chunk)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            stream.Write(number);
        }

        public static string GetColor()
        {
            lock (Random) return Colors[Random.Next(Colors.Length)];
        }

        /// <summary>
        /// Up to two letters: the first letters of the first two words, or the first two letters of one word.
        /// </summary>
        public static string GetIconSymbols(string displayName)
        {
            var words = Regex.Split(displayName ?? string.Empty, @"[^\p{L}\p{N}]+").Where(x => x.Length > 0).ToArray();
            if (words.Length == 0) return string.Empty;
            var symbols = words.Length > 1 ? $"{words[0][0]}{words[1][0]}" : words[0].Substring(0, Math.Min(2, words[0].Length));
            return symbols.ToUpperInvariant();
        }

        /// <summary>
        /// The bytes of the style's image file, or an empty array when it has none (the view draws the placeholder).
        /// </summary>
        public static byte[] GetIcon(DisplayStyle displayStyle)
        {
            var path = displayStyle?.IconPath?.Replace('\\', Path.DirectorySeparatorChar);
            if (!string.IsNullOrWhiteSpace(path))
            {
                if (!Path.IsPathRooted(path)) path = Path.Combine(AppContext.BaseDirectory, path.TrimStart(Path.DirectorySeparatorChar));
                if (File.Exists(path)) return File.ReadAllBytes(path);
            }
            return Array.Empty<byte>();
        }

        public static byte[] GenerateThumbnailIcon(DisplayStyle displayStyle) => GetIcon(displayStyle);
    }
}
