namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Option numbers for <see cref="Options"/> by name (Opt0 is option 0).
    /// </summary>
    public enum EmbededOptions
    {
        Opt0,
        Opt1
    }
}
