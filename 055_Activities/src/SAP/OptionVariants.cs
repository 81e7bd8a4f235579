namespace Activities.SAP
{
    /// <summary>
    /// The option ids of the older SAP activities: First (0) finds the element by XPath, Second (1) takes an element.
    /// </summary>
    public enum Sap_XpathPropertyVariant
    {
        First,
        Second
    }

    public enum Sap_ClickElement
    {
        First,
        Second
    }

    public enum GetStatusBarInfo_SelectOption
    {
        First,
        Second
    }
}

// A namespace the files import.
namespace Activities.Desktop.Attributes { }
