namespace VALVINOR.Logic.Params
{
    /// <summary>
    /// How long a script variable lives; Studio's user variables panel lists its members. No caller in this tree names
    /// a member, so none is declared.
    /// </summary>
    public enum Lifespan
    {
    }
}
