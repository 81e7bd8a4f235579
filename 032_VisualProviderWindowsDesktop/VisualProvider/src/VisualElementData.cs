namespace VisualProvider;

/// <summary>
/// What a picker hands back: the locator path of the picked element.
/// </summary>
public class VisualElementData
{
    public VisualElementData(string xpath) => XPath = xpath;

    public string XPath { get; }
}

/// <summary>
/// A picked desktop element with a base64 screenshot of it (null when it has no bounds).
/// </summary>
public class UIElementData : VisualElementData
{
    public UIElementData(string xpath, string screenShotBase64) : base(xpath) => ScreenShotBase64 = screenShotBase64;

    public string ScreenShotBase64 { get; }
}
