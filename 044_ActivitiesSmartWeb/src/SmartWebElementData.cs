using Web.Core;

namespace Activities.SmartWeb
{
    /// <summary>
    /// A picked element together with the model's description of it (SmartWebProvider fills it in).
    /// </summary>
    public class SmartWebElementData : WebElementData
    {
        public string Description { get; set; }

        public SmartWebElementData(WebElementData data)
            : base(data.XPath, data.OuterHTML, data.RelXPath, data.Id, data.Class, data.Name)
        {
            ScreenShotBase64 = data.ScreenShotBase64;
        }
    }
}
