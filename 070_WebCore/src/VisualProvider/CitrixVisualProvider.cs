namespace CitrixVisualProvider
{
    /// <summary>
    /// A visual provider (web or desktop) as seen inside a Citrix session (056's WebVisualProviderConverter
    /// picks it for RuntimerKind.Citrix); the picking is done there by <typeparamref name="TProvider"/>.
    /// </summary>
    public partial class CitrixVisualProvider<TProvider>
    {
    }
}
