/*
 * Turns a bound base64 string into a bitmap for XAML. It falls back to the bundled default link
 * icon when the value is empty or cannot be decoded or loaded.
 */
using System;
using System.Globalization;
using System.IO;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Runner.Converters;

public class BitmapXamlConverter : IValueConverter
{
    private const string _defaultIconPath = "avares://Runner/Assets/defaultLinkIcon.png";

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a string gives null from the `as` cast, so it gets the default icon
        // just as an empty string does.
        if (string.IsNullOrEmpty(value as string))
        {
            return new Bitmap(AssetLoader.Open(new Uri(_defaultIconPath)));
        }
            
        try
        {
            var data = value?.ToString() ?? string.Empty;
            return new Bitmap(new MemoryStream(System.Convert.FromBase64String(data)));
        }
        catch
        {
            // The catch covers bad base64 as well as bytes that are not a readable image.
            return new Bitmap(AssetLoader.Open(new Uri(_defaultIconPath)));
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
