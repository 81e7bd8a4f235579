namespace Web.Core.CitrixRuntimer
{
    /// <summary>
    /// Marks web activities that can run inside a Citrix session (see <see cref="CitrixWebActivityExtensions.GetCitrixRuntimer{T}"/>).
    /// </summary>
    public interface ICitrixWebActivity
    {
    }
}
