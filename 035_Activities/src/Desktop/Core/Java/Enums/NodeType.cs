namespace Activities.Desktop.Core.Java.Enums
{
    /// <summary>
    /// The kinds of Access Bridge nodes, named as XPath steps.
    /// </summary>
    public enum NodeType
    {
        Jvm,
        Window,
        Element
    }
}

// A namespace JavaUIBaseActivity imports.
namespace Activities.Desktop.Java.Enums { }
