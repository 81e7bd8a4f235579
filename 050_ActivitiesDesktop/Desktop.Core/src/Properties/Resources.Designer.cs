// The resource class of Desktop.Core, written from the keys its callers (050, 055) use; the texts are lost, so each key is its text.
namespace Desktop.Core.Properties;

public class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    public static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("Desktop.Core.Properties.Resources", typeof(Resources).Assembly);

    public static global::System.Globalization.CultureInfo Culture { get; set; }

    public static string ClickElement_ClickType_Description { get { return ResourceManager.GetString("ClickElement_ClickType_Description", Culture); } }
    public static string ClickElement_ClickType_ScreenName { get { return ResourceManager.GetString("ClickElement_ClickType_ScreenName", Culture); } }
    public static string ClickElement_CoordinateX_Description { get { return ResourceManager.GetString("ClickElement_CoordinateX_Description", Culture); } }
    public static string ClickElement_CoordinateX_ScreenName { get { return ResourceManager.GetString("ClickElement_CoordinateX_ScreenName", Culture); } }
    public static string ClickElement_CoordinateY_Description { get { return ResourceManager.GetString("ClickElement_CoordinateY_Description", Culture); } }
    public static string ClickElement_CoordinateY_ScreenName { get { return ResourceManager.GetString("ClickElement_CoordinateY_ScreenName", Culture); } }
    public static string ClickElement_Description { get { return ResourceManager.GetString("ClickElement_Description", Culture); } }
    public static string ClickElement_Element_Description { get { return ResourceManager.GetString("ClickElement_Element_Description", Culture); } }
    public static string ClickElement_Element_ScreenName { get { return ResourceManager.GetString("ClickElement_Element_ScreenName", Culture); } }
    public static string ClickElement_FocusBeforeClick_Description { get { return ResourceManager.GetString("ClickElement_FocusBeforeClick_Description", Culture); } }
    public static string ClickElement_FocusBeforeClick_ScreenName { get { return ResourceManager.GetString("ClickElement_FocusBeforeClick_ScreenName", Culture); } }
    public static string ClickElement_IsProgrammatic_Description { get { return ResourceManager.GetString("ClickElement_IsProgrammatic_Description", Culture); } }
    public static string ClickElement_IsProgrammatic_ScreenName { get { return ResourceManager.GetString("ClickElement_IsProgrammatic_ScreenName", Culture); } }
    public static string ClickElement_Option0 { get { return ResourceManager.GetString("ClickElement_Option0", Culture); } }
    public static string ClickElement_Option0_Description { get { return ResourceManager.GetString("ClickElement_Option0_Description", Culture); } }
    public static string ClickElement_Option1 { get { return ResourceManager.GetString("ClickElement_Option1", Culture); } }
    public static string ClickElement_Option1_Description { get { return ResourceManager.GetString("ClickElement_Option1_Description", Culture); } }
    public static string ClickElement_Option2 { get { return ResourceManager.GetString("ClickElement_Option2", Culture); } }
    public static string ClickElement_Option2_Description { get { return ResourceManager.GetString("ClickElement_Option2_Description", Culture); } }
    public static string ClickElement_PercentX_Description { get { return ResourceManager.GetString("ClickElement_PercentX_Description", Culture); } }
    public static string ClickElement_PercentX_ScreenName { get { return ResourceManager.GetString("ClickElement_PercentX_ScreenName", Culture); } }
    public static string ClickElement_PercentY_Description { get { return ResourceManager.GetString("ClickElement_PercentY_Description", Culture); } }
    public static string ClickElement_PercentY_ScreenName { get { return ResourceManager.GetString("ClickElement_PercentY_ScreenName", Culture); } }
    public static string ClickElement_ProgramClickNotSupported { get { return ResourceManager.GetString("ClickElement_ProgramClickNotSupported", Culture); } }
    public static string ClickElement_Representation_Option0 { get { return ResourceManager.GetString("ClickElement_Representation_Option0", Culture); } }
    public static string ClickElement_Representation_Option1 { get { return ResourceManager.GetString("ClickElement_Representation_Option1", Culture); } }
    public static string ClickElement_Representation_Option2 { get { return ResourceManager.GetString("ClickElement_Representation_Option2", Culture); } }
    public static string ClickElement_ScreenName { get { return ResourceManager.GetString("ClickElement_ScreenName", Culture); } }
    public static string DesktopKeyboardActivity_Path { get { return ResourceManager.GetString("DesktopKeyboardActivity_Path", Culture); } }
    public static string DesktopMouseActivity_Path { get { return ResourceManager.GetString("DesktopMouseActivity_Path", Culture); } }
    public static string EnterSecureTextElement_Description { get { return ResourceManager.GetString("EnterSecureTextElement_Description", Culture); } }
    public static string EnterSecureTextElement_ScreenName { get { return ResourceManager.GetString("EnterSecureTextElement_ScreenName", Culture); } }
    public static string EnterSecureTextElement_SecureString_Description { get { return ResourceManager.GetString("EnterSecureTextElement_SecureString_Description", Culture); } }
    public static string EnterSecureTextElement_SecureString_ScreenName { get { return ResourceManager.GetString("EnterSecureTextElement_SecureString_ScreenName", Culture); } }
    public static string EnterTextBase_DirectTextInputNotSupported { get { return ResourceManager.GetString("EnterTextBase_DirectTextInputNotSupported", Culture); } }
    public static string EnterTextBase_Element_Description { get { return ResourceManager.GetString("EnterTextBase_Element_Description", Culture); } }
    public static string EnterTextBase_Element_ScreenName { get { return ResourceManager.GetString("EnterTextBase_Element_ScreenName", Culture); } }
    public static string EnterTextBase_IsProgrammatic_Description { get { return ResourceManager.GetString("EnterTextBase_IsProgrammatic_Description", Culture); } }
    public static string EnterTextBase_IsProgrammatic_ScreenName { get { return ResourceManager.GetString("EnterTextBase_IsProgrammatic_ScreenName", Culture); } }
    public static string EnterTextBase_Option0 { get { return ResourceManager.GetString("EnterTextBase_Option0", Culture); } }
    public static string EnterTextBase_Option0_Description { get { return ResourceManager.GetString("EnterTextBase_Option0_Description", Culture); } }
    public static string EnterTextBase_Option0_Representation { get { return ResourceManager.GetString("EnterTextBase_Option0_Representation", Culture); } }
    public static string EnterTextBase_Option1 { get { return ResourceManager.GetString("EnterTextBase_Option1", Culture); } }
    public static string EnterTextBase_Option1_Description { get { return ResourceManager.GetString("EnterTextBase_Option1_Description", Culture); } }
    public static string EnterTextBase_Option1_Representation { get { return ResourceManager.GetString("EnterTextBase_Option1_Representation", Culture); } }
    public static string EnterTextElement_CheckingValue_Description { get { return ResourceManager.GetString("EnterTextElement_CheckingValue_Description", Culture); } }
    public static string EnterTextElement_CheckingValue_Exception { get { return ResourceManager.GetString("EnterTextElement_CheckingValue_Exception", Culture); } }
    public static string EnterTextElement_CheckingValue_ScreenName { get { return ResourceManager.GetString("EnterTextElement_CheckingValue_ScreenName", Culture); } }
    public static string EnterTextElement_Description { get { return ResourceManager.GetString("EnterTextElement_Description", Culture); } }
    public static string EnterTextElement_Element_Description { get { return ResourceManager.GetString("EnterTextElement_Element_Description", Culture); } }
    public static string EnterTextElement_Element_ScreenName { get { return ResourceManager.GetString("EnterTextElement_Element_ScreenName", Culture); } }
    public static string EnterTextElement_ScreenName { get { return ResourceManager.GetString("EnterTextElement_ScreenName", Culture); } }
    public static string EnterTextElement_Text_Description { get { return ResourceManager.GetString("EnterTextElement_Text_Description", Culture); } }
    public static string EnterTextElement_Text_ScreenName { get { return ResourceManager.GetString("EnterTextElement_Text_ScreenName", Culture); } }
    public static string GetText_Description { get { return ResourceManager.GetString("GetText_Description", Culture); } }
    public static string GetText_Element_Description { get { return ResourceManager.GetString("GetText_Element_Description", Culture); } }
    public static string GetText_Element_ScreenName { get { return ResourceManager.GetString("GetText_Element_ScreenName", Culture); } }
    public static string GetText_Option0 { get { return ResourceManager.GetString("GetText_Option0", Culture); } }
    public static string GetText_Option0_Description { get { return ResourceManager.GetString("GetText_Option0_Description", Culture); } }
    public static string GetText_Option0_Representation { get { return ResourceManager.GetString("GetText_Option0_Representation", Culture); } }
    public static string GetText_Option1 { get { return ResourceManager.GetString("GetText_Option1", Culture); } }
    public static string GetText_Option1_Description { get { return ResourceManager.GetString("GetText_Option1_Description", Culture); } }
    public static string GetText_Option1_Representation { get { return ResourceManager.GetString("GetText_Option1_Representation", Culture); } }
    public static string GetText_ScreenName { get { return ResourceManager.GetString("GetText_ScreenName", Culture); } }
    public static string GetText_Text_Description { get { return ResourceManager.GetString("GetText_Text_Description", Culture); } }
    public static string GetText_Text_ScreenName { get { return ResourceManager.GetString("GetText_Text_ScreenName", Culture); } }
    public static string HighlightElement_Description { get { return ResourceManager.GetString("HighlightElement_Description", Culture); } }
    public static string HighlightElement_Element_Description { get { return ResourceManager.GetString("HighlightElement_Element_Description", Culture); } }
    public static string HighlightElement_Element_ScreenName { get { return ResourceManager.GetString("HighlightElement_Element_ScreenName", Culture); } }
    public static string HighlightElement_Option0 { get { return ResourceManager.GetString("HighlightElement_Option0", Culture); } }
    public static string HighlightElement_Option0_Description { get { return ResourceManager.GetString("HighlightElement_Option0_Description", Culture); } }
    public static string HighlightElement_Option0_Representation { get { return ResourceManager.GetString("HighlightElement_Option0_Representation", Culture); } }
    public static string HighlightElement_Option1 { get { return ResourceManager.GetString("HighlightElement_Option1", Culture); } }
    public static string HighlightElement_Option1_Description { get { return ResourceManager.GetString("HighlightElement_Option1_Description", Culture); } }
    public static string HighlightElement_Option1_Representation { get { return ResourceManager.GetString("HighlightElement_Option1_Representation", Culture); } }
    public static string HighlightElement_ScreenName { get { return ResourceManager.GetString("HighlightElement_ScreenName", Culture); } }
    public static string HighlightElement_Seconds_Description { get { return ResourceManager.GetString("HighlightElement_Seconds_Description", Culture); } }
    public static string HighlightElement_Seconds_ScreenName { get { return ResourceManager.GetString("HighlightElement_Seconds_ScreenName", Culture); } }
    public static string Message_CantMoveWindow { get { return ResourceManager.GetString("Message_CantMoveWindow", Culture); } }
    public static string Message_ElementNotFound { get { return ResourceManager.GetString("Message_ElementNotFound", Culture); } }
    public static string RuntimerKind_Description { get { return ResourceManager.GetString("RuntimerKind_Description", Culture); } }
    public static string RuntimerKind_ScreenName { get { return ResourceManager.GetString("RuntimerKind_ScreenName", Culture); } }
    public static string VisualDesktopProvider_Description { get { return ResourceManager.GetString("VisualDesktopProvider_Description", Culture); } }
    public static string VisualDesktopProvider_ScreenName { get { return ResourceManager.GetString("VisualDesktopProvider_ScreenName", Culture); } }
    public static string XPathSearchBaseActivity_SearchTimeout_Description { get { return ResourceManager.GetString("XPathSearchBaseActivity_SearchTimeout_Description", Culture); } }
    public static string XPathSearchBaseActivity_SearchTimeout_ScreenName { get { return ResourceManager.GetString("XPathSearchBaseActivity_SearchTimeout_ScreenName", Culture); } }
    public static string XPathSearchBaseActivity_TimeToSearchElement_Description { get { return ResourceManager.GetString("XPathSearchBaseActivity_TimeToSearchElement_Description", Culture); } }
    public static string XPathSearchBaseActivity_TimeToSearchElement_ScreenName { get { return ResourceManager.GetString("XPathSearchBaseActivity_TimeToSearchElement_ScreenName", Culture); } }
    public static string XPathSearchBaseActivity_XPath_Description { get { return ResourceManager.GetString("XPathSearchBaseActivity_XPath_Description", Culture); } }
    public static string XPathSearchBaseActivity_XPath_ScreenName { get { return ResourceManager.GetString("XPathSearchBaseActivity_XPath_ScreenName", Culture); } }
}
