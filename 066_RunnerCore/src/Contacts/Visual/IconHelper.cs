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

        public static string[] GetArrayByteColors() => Colors;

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
