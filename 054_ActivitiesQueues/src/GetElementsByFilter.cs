using System;
using System.Collections.Generic;
using System.Threading;

using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;

using JetBrains.Annotations;

using Newtonsoft.Json;

using Activities.Queues.Enums;

namespace Activities.Queues
{
    /// <summary>
    /// Workflow step that returns up to MaxItems elements of the named queue matching the optional
    /// status, date, priority, reference, comment and error filters.
    /// </summary>
    [LocalizableScreenName("GetElementsByFilter_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("GetElementsByFilter_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetElementsByFilter_Representation", typeof(Properties.Resources))]
    [Image(typeof(GetElementsByFilter), "Activities.Queues.Icons.get_element_by_filter.svg")]
    [PathIndex(Parents = new[] { 20, 30, 20 })]
    public sealed class GetElementsByFilter : QueueActivity
    {
        /// <summary>
        /// Name of queue where engine will looking for some elements
        /// </summary>
        [LocalizableScreenName("QueueActivity_QueueName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueActivity_QueueName_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string QueueName { get; set; }

        /// <summary>
        /// skip the number of returned elements that are received from the filter
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_SkipItems_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_SkipItems_Description", typeof(Properties.Resources))]
        public int? SkipItems { get; set; }

        /// <summary>
        /// QueueItem status
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_Status_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_Status_Description", typeof(Properties.Resources))]
        public QueueItemStatus Status { get; set; }

        /// <summary>
        /// The beginning of the period in which the element passed to work
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_StartDate_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_StartDate_Description", typeof(Properties.Resources))]
        [IsDateTimeChooser]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// The end of the period in which the element passed to work.
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_EndDate_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_EndDate_Description", typeof(Properties.Resources))]
        [IsDateTimeChooser]
        public DateTime? EndDate { get; set; }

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
        /// Text explaining why work with the element incomplete
        /// </summary>
        [LocalizableScreenName("ConfirmElement_ErrorComment_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_ErrorComment_Description", typeof(Properties.Resources))]
        public string ErrorComment { get; set; }

        /// <summary>
        /// Error type business or application exception.
        /// </summary>
        [LocalizableScreenName("ConfirmElement_QueueItemErrorType_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_QueueItemErrorType_Description", typeof(Properties.Resources))]
        public QueueItemErrorTypeForGet QueueItemErrorType { get; set; }



        /// <summary>
        /// Maximal items that will return this activity.
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_MaxItems_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_MaxItems_Description", typeof(Properties.Resources))]
        public int MaxItems { get; set; } = 100;

        /// <summary>
        /// Priority of work with the element, by default.
        /// </summary>
        [LocalizableScreenName("Priority_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElement_Priority_Description", typeof(Properties.Resources))]
        public QueueItemPriorityForGet Priority { get; set; } = QueueItemPriorityForGet.No;

        /// <summary>
        /// List of queue element "Value"
        /// </summary>
        [LocalizableScreenName("GetElementsByFilter_Result_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetElementsByFilter_Result_Description", typeof(Properties.Resources))]
        [IsOut]
        public List<QueueItemData> Result { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Throws before any filter is built when there is no shared connection.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();
            // Priority No means no priority filter, so null is sent instead of a numeric value.
            int? priority = null;
            if (Priority != QueueItemPriorityForGet.No)
                priority = (int)Priority;
            // The get-side error type maps onto the stored enum: No gives no filter, Technical
            // maps to Technical, and every other value maps to Business.
            Enums.QueueItemErrorType? queueItemErrorType = null;
            if (QueueItemErrorType != QueueItemErrorTypeForGet.No)
                queueItemErrorType = QueueItemErrorType == QueueItemErrorTypeForGet.Technical ? Enums.QueueItemErrorType.Technical : Enums.QueueItemErrorType.Business;
			// A zero or negative MaxItems means no limit; the property itself is overwritten, so a
			// later run of the same step also sees int.MaxValue.
			if(MaxItems <= 0)
			{
                MaxItems = int.MaxValue;
			}
            // Status is sent as its lower-case name, so renaming an enum member changes the filter
            // value the server receives.
            var task = MasterConnection.GlobalConnection.GetQueueElementsByFilters(QueueName, MaxItems, Status.ToString().ToLower(), StartDate, EndDate, priority, Reference, Comment, queueItemErrorType, ErrorComment, UseReferenceStartsWith, SkipItems, CancellationToken);
            // Wait rethrows a failed request as an AggregateException before Result is read.
            task.Wait();
            Result = task.Result;
        }
    }
}
