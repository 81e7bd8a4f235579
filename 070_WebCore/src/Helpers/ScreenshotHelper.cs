using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.Json;

namespace Web.Core.Helpers
{
    /// <summary>
    /// A picture of one page element for the picker: a script finds the element's rectangle on the
    /// screen, then that part of the screen is copied (System.Drawing screen capture: Windows only).
    /// </summary>
    public static class ScreenshotHelper
    {
        /// <summary>
        /// Script body (run through ExecuteJSCode) returning {"left","top","width","height"} in screen
        /// pixels for the element at <paramref name="xpath"/>, or "" when there is none.
        /// </summary>
        public static string GetJsFunction(string xpath)
        {
            return "var e = document.evaluate(" + JsonSerializer.Serialize(xpath) + ", document, null, XPathResult.FIRST_ORDERED_NODE_TYPE, null).singleNodeValue;"
                + " if (!e) return '';"
                + " e.scrollIntoView({block: 'nearest'}); var r = e.getBoundingClientRect(); var z = window.devicePixelRatio || 1;"
                + " var x = window.screenX + (window.outerWidth - window.innerWidth) / 2; var y = window.screenY + window.outerHeight - window.innerHeight;"
                + " return JSON.stringify({left: Math.round((x + r.left) * z), top: Math.round((y + r.top) * z), width: Math.round(r.width * z), height: Math.round(r.height * z)});";
        }

        /// <summary>
        /// Copies the rectangle <paramref name="jsResult"/> describes from the screen and returns it as base64 PNG.
        /// </summary>
        public static string ChromiumGetElementScreenShotBase64(string jsResult, BrowserType browserType)
        {
            if (string.IsNullOrEmpty(jsResult))
            {
                throw new ArgumentException($"No element to capture in {browserType}.", nameof(jsResult));
            }
            using var json = JsonDocument.Parse(jsResult);
            var r = json.RootElement;
            var rectangle = new Rectangle(r.GetProperty("left").GetInt32(), r.GetProperty("top").GetInt32(), r.GetProperty("width").GetInt32(), r.GetProperty("height").GetInt32());
            using var bitmap = new Bitmap(Math.Max(1, rectangle.Width), Math.Max(1, rectangle.Height));
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(rectangle.Location, Point.Empty, bitmap.Size);
            }
            using var stream = new MemoryStream();
            bitmap.Save(stream, ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
    }
}
