namespace Activities.Web.Enums
{
    /// <summary>
    /// Parameterless element methods ElementMemberCall calls (Focus becomes "element.focus();").
    /// </summary>
    public enum ElementMember
    {
        Click,
        Focus,
        Blur,
        ScrollIntoView,
        Remove
    }
}
