/*
 * Groups content items behind expand and collapse link texts, and the expand text also serves as
 * Data. HasParent is always false. A null item list is replaced by a new empty list, so
 * HiddenContent is not null right after construction.
 */
using System.Collections.Generic;

namespace Runner.Core.Models.Messages.Content
{
    /// <summary>
    /// Контейнер для вложений с возможностью сворачивания
    /// </summary>
    public class ExpandableContentContainer : IContent
    {
        public bool HasParent => false;

        public string ExpandLinkMessage { get; set; }
        public string CollapseLinkMessage { get; set; }

        public List<IContent> HiddenContent { get; set; }
        
        public string Data => ExpandLinkMessage;
        public ContentType ContentType { get; } = ContentType.ExpandableContentContainer;

        public ExpandableContentContainer(string expandLinkMessage, string collapseLinkMessage, List<IContent> contentToHide = null)
        {
            ExpandLinkMessage = expandLinkMessage;
            CollapseLinkMessage = collapseLinkMessage;
            this.HiddenContent = contentToHide == null ? new List<IContent>() : contentToHide;
        }
    }
}
