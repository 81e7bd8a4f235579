// The resource class of the Java activities, written from the keys its callers use; the texts are lost, so each key is its text.
namespace Activities.Java.Properties;

public class Resources
{
    private static global::System.Resources.ResourceManager resourceMan;

    public static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("Activities.Java.Properties.Resources", typeof(Resources).Assembly);

    public static global::System.Globalization.CultureInfo Culture { get; set; }

    public static string Exception_JavaActionIsNotAvailable { get { return ResourceManager.GetString("Exception_JavaActionIsNotAvailable", Culture); } }
    public static string IJavaUIBaseActivity_Description { get { return ResourceManager.GetString("IJavaUIBaseActivity_Description", Culture); } }
    public static string IJavaUIBaseActivity_ScreenName { get { return ResourceManager.GetString("IJavaUIBaseActivity_ScreenName", Culture); } }
    public static string Java_ClickElement_Description { get { return ResourceManager.GetString("Java_ClickElement_Description", Culture); } }
    public static string Java_ClickElement_IsProgrammaticClick_Description { get { return ResourceManager.GetString("Java_ClickElement_IsProgrammaticClick_Description", Culture); } }
    public static string Java_ClickElement_IsProgrammaticClick_ScreenName { get { return ResourceManager.GetString("Java_ClickElement_IsProgrammaticClick_ScreenName", Culture); } }
    public static string Java_ClickElement_Option0 { get { return ResourceManager.GetString("Java_ClickElement_Option0", Culture); } }
    public static string Java_ClickElement_Option0_Description { get { return ResourceManager.GetString("Java_ClickElement_Option0_Description", Culture); } }
    public static string Java_ClickElement_Option1 { get { return ResourceManager.GetString("Java_ClickElement_Option1", Culture); } }
    public static string Java_ClickElement_Option1_Description { get { return ResourceManager.GetString("Java_ClickElement_Option1_Description", Culture); } }
    public static string Java_ClickElement_Representation_Option0 { get { return ResourceManager.GetString("Java_ClickElement_Representation_Option0", Culture); } }
    public static string Java_ClickElement_Representation_Option1 { get { return ResourceManager.GetString("Java_ClickElement_Representation_Option1", Culture); } }
    public static string Java_ClickElement_ScreenName { get { return ResourceManager.GetString("Java_ClickElement_ScreenName", Culture); } }
    public static string Message_ElementNotFound { get { return ResourceManager.GetString("Message_ElementNotFound", Culture); } }
}
