namespace Activities.Web.Properties
{
    public partial class Resources
    {
        /// <summary>
        /// Prefix of the embedded icons ([Image] names them ImagesPath + "x.svg").
        /// </summary>
        public const string ImagesPath = "Activities.Web.Icons.";
    }
}
