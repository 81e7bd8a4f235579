/*
 * Postpones processing of a queue item until PostponeDate, optionally changing its priority. The
 * item is identified through ItemData rather than through an ID property. Execute reads
 * ItemData.Id and turns it into a string, maps the priority choice to a nullable int, and waits
 * synchronously for the server call made through the global master connection.
 */
using System.Threading;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;
using Activities.Queues.Enums;

using JetBrains.Annotations;
#nullable enable annotations
namespace Activities.Queues
{
    [LocalizableScreenName("PostponeElement_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("PostponeElement_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("PostponeElement_Representation", typeof(Properties.Resources))]
    [Image(typeof(PostponeElement), "Activities.Queues.Icons.postpone_element.svg")]
    [PathIndex(Parents = new[] { 20, 30, 60 })]
    public class PostponeElement : QueueActivity
    {


        /// <summary>
        /// QueueItem data
        /// </summary>
        [LocalizableScreenName("QueueActivity_ItemData_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueActivity_ItemData_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public QueueItemData ItemData { get; set; }

        /// <summary>
        /// The date until which to postpone QueueItem processing.
        /// </summary>
        [LocalizableScreenName("PostponeDate_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PostponeElement_PostponeDate_Description", typeof(Properties.Resources))]
        [IsDateTimeChooser]
        [IsRequired(true)]
        public System.DateTime PostponeDate { get; set; }

        // Priority to give the postponed item; the No value is sent as a null priority rather than
        // as a number.
        [LocalizableScreenName("Priority_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PostponeElement_Priority_Description", typeof(Properties.Resources))]
        public QueueItemPriorityForGet Priority { get; set; } = QueueItemPriorityForGet.No;

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // NotConnectedToMasterException is raised before ItemData is read when there is no
            // global connection.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();
            // The server call takes the item identifier as a string, so the Id from ItemData is
            // converted with ToString.
            string itemId = ItemData.Id.ToString();
            // No maps to null; any other choice is cast to the enum's underlying int value.
            int? priority = null;
            if (Priority != QueueItemPriorityForGet.No)
                priority = (int)Priority;
            // Wait blocks until the server has handled the postponement, and errors arrive wrapped
            // in an AggregateException.
            MasterConnection.GlobalConnection.PostponeQueueItemAsync(itemId, PostponeDate, priority, CancellationToken).Wait();
        }
    }
}
