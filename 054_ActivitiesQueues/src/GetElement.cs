using System.Threading;

using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;

using JetBrains.Annotations;
using VALVINOR.Core.Attributes;
using Activities.Queues.Enums;

namespace Activities.Queues
{
    /// <summary>
    /// Workflow step that takes one element from the named queue, optionally matched by reference
    /// and priority, and exposes its id, value and data.
    /// </summary>
    [LocalizableScreenName("GetElement_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("GetElement_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetElement_Representation", typeof(Properties.Resources))]
    [Image(typeof(GetElement), "Activities.Queues.Icons.get_element.svg")]
    [PathIndex(Parents = new[] { 20, 30, 30 })]
    public sealed class GetElement : QueueActivityWithId
    {
        /// <summary>
        /// Name of queue where engine will looking for some elements
        /// </summary>
        [LocalizableScreenName("QueueActivity_QueueName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueActivity_QueueName_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string QueueName { get; set; }

        /// <summary>
        /// Text that will explain why engine take this element.
        /// <para>This text describes the reason for the attempt to collect information from the queue</para>
        /// </summary>
        [LocalizableScreenName("Comment_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElement_Comment_Description", typeof(Properties.Resources))]
        public string Comment { get; set; }

        /// <summary>
        /// Reference of the element for which are obtained.
        /// </summary>
        [LocalizableScreenName("Reference_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElement_Reference_Description", typeof(Properties.Resources))]
        public string Reference { get; set; }

        /// <summary>
        /// Set this parameter to True if you are not sure that you know the full reference. Provides wich reference begin.
        /// </summary>
        [LocalizableScreenName("UseReferenceStartsWith_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElement_UseReferenceStartsWith_Description", typeof(Properties.Resources))]
        public bool UseReferenceStartsWith { get; set; }



        /// <summary>
        /// Priority of work with the element, by default.
        /// </summary>
        [LocalizableScreenName("Priority_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElement_Priority_Description", typeof(Properties.Resources))]
        public QueueItemPriorityForGet Priority { get; set; } = QueueItemPriorityForGet.No;

        /// <summary>
        /// Returned queue element id
        /// </summary>
        [LocalizableScreenName("QueueItem_ID_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueItem_ID_Description", typeof(Properties.Resources))]
        [IsOut]
        public string ID { get; set; }

        /// <summary>
        /// Returned queue element value
        /// </summary>
        [LocalizableScreenName("QueueItem_Value_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueItem_Value_Description", typeof(Properties.Resources))]
        [IsOut]
        public string Value { get; set; }

        /// <summary>
        /// Returned queue element data
        /// </summary>
        [LocalizableScreenName("QueueItemData_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueItemData_Description", typeof(Properties.Resources))]
        [IsOut]
        public QueueItemData QueueItemData { get; set; }
        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Fails before any request when there is no shared connection.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();
            // Priority No means no priority filter, so null is sent instead of a numeric value.
            int? priority = null;
            if (Priority != QueueItemPriorityForGet.No)
                priority = (int)Priority;
            // UseReferenceStartsWith makes Reference a prefix match rather than an exact one.
            var element = MasterConnection.GlobalConnection.GetElementFromQueueAsync(QueueName, Reference, priority, Comment, UseReferenceStartsWith, CancellationToken).Result;

            // When the queue returns no element, ID, Value and QueueItemData all become null
            // instead of throwing.
            ID = element?.Key?.Key.ToString();
            Value = element?.Key?.Value;
            QueueItemData = element?.Value;
        }
    }
}
