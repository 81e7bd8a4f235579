/*
 * Reports the outcome of processing a queue item to the master server. Status defaults to true.
 * For a failed item the caller can fill ErrorComment, ErrorDetails and QueueItemErrorType, and
 * OutputData carries named output values along with the confirmation. Execute checks the global
 * connection, converts the error type enum to its integer value and blocks until the confirmation
 * has been sent.
 */
using System.Threading;

using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

using JetBrains.Annotations;
using System.Collections.Generic;
using Activities.Queues.Enums;

namespace Activities.Queues
{
    [LocalizableScreenName("ConfirmElement_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ConfirmElement_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("ConfirmElement_Representation", typeof(Properties.Resources))]
    [Image(typeof(ConfirmElement), "Activities.Queues.Icons.confirm_element.svg")]
    [PathIndex(Parents = new[] { 20, 30, 40 })]
    public sealed class ConfirmElement : QueueActivityWithId
    {



        /// <summary>
        /// Status of confirmation.
        /// </summary>
        [IsRequired(true)]
        [LocalizableScreenName("ConfirmElement_Status_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfirmElement_Status_Description", typeof(Properties.Resources))]
        public bool Status { get; set; } = true;

        /// <summary>
        /// Comment if was error during work.
        /// </summary>
        [LocalizableScreenName("ConfirmElement_ErrorComment_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfirmElement_ErrorComment_Description", typeof(Properties.Resources))]
        public string ErrorComment { get; set; }

        /// <summary>
        /// Error details.
        /// </summary>
        [LocalizableScreenName("ConfirmElement_ErrorDetails_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfirmElement_ErrorDetails_Description", typeof(Properties.Resources))]
        public string ErrorDetails { get; set; }

        /// <summary>
        /// Error type business or application exception.
        /// </summary>
        [LocalizableScreenName("ConfirmElement_QueueItemErrorType_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfirmElement_QueueItemErrorType_Description", typeof(Properties.Resources))]
        public QueueItemErrorType QueueItemErrorType { get; set; }

        /// <summary>
        /// Dictionary with output data. Key is name of argument and value is value of argument
        /// </summary>
        [LocalizableScreenName("OutputData_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfirmElement_OutputData_Description", typeof(Properties.Resources))]
        public Dictionary<string, object> OutputData { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Throws NotConnectedToMasterException when there is no global connection, before
            // anything is sent.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();

            // The server call takes the error type as an int, so the enum is cast to its
            // underlying numeric value. The error type is sent even when Status is true, carrying
            // whatever the property holds (0 if it was never set).
            int errorType = (int)QueueItemErrorType;
            // Every value is passed as it stands, including a null ErrorComment, ErrorDetails or
            // OutputData. Wait blocks until the confirmation completes and surfaces failures as an
            // AggregateException.
            MasterConnection.GlobalConnection.ConfirmElementOfQueueAsync(ID, Status, ErrorComment, errorType, ErrorDetails, OutputData, CancellationToken).Wait();
        }

    }
}
