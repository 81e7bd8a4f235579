namespace CitrixVisualProvider
{
    /// <summary>
    /// A visual provider (web or desktop) as seen inside a Citrix session. Only its type is named by
    /// the parts built so far (056's WebVisualProviderConverter picks it for RuntimerKind.Citrix); the
    /// Citrix picker itself is not in the tree.
    /// </summary>
    public class CitrixVisualProvider<TProvider>
    {
    }
}
