namespace Runner.Core.Extensions
{
    public static class StringExtensions
    {
        /// <summary>True when the text ends with one of the endings (ordinal, ignoring case).</summary>
        public static bool EndsWithAny(this string text, params string[] endings) =>
            text != null && endings.Any(x => text.EndsWith(x, StringComparison.OrdinalIgnoreCase));
    }

    public static class ImageHelper
    {
        /// <summary>
        /// The image as the chat keeps it. This library holds no image codec, so the bytes are kept as
        /// they are and the chat view scales the picture when it draws it.
        /// </summary>
        public static byte[] ResizeMessageImage(byte[] image) => image ?? Array.Empty<byte>();
    }
}

namespace Runner.Core.Models
{
    /// <summary>Extensions of the project files the Runner opens.</summary>
    public static class RunnerProtocol
    {
        public const string TASK_PROJECT = ".pixproj";
        public const string CONNECTION_PROJECT = ".zip";
    }

    public static class FileProtocol
    {
        public const string JSON_FILE = ".json";
        public const string TXT_FILE = ".txt";
        public const string PY_FILE = ".py";
    }
}
