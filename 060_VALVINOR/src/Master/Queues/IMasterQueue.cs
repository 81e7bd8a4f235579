using Activities.Queues.Enums;
using VALVINOR.Master.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Master.Queues
{
    /// <summary>
    /// Master Queue api contract
    /// </summary>
    public interface IMasterQueue : IMasterStatus
    {
        /// <summary>
        /// return the element and mark it as processed (do not change status to Processed).
        /// </summary>
        /// <param name="queueName">Desired queue.</param>
        /// <param name="reference">Optional parameter. Filters by reference.</param>
        /// <param name="priority">Optional parameter. Filters by priority.</param>
        /// <param name="comment">Optional parameter. Filters by comment.</param>
        /// <param name="useReferenceStartsWith">Optional parameter. Filters by reference starts with.</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns>Queue item.</returns>
        Task<KeyValuePair<QueueItem, QueueItemData>?> GetElementFromQueueAsync(
            string queueName,
            string reference,
            int? priority,
            string comment,
            bool useReferenceStartsWith,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Add new element to Queue.
        /// </summary>
        /// <param name="queueName">Desired queue.</param>
        /// <param name="data">Array of key/value pairs that represent data to process.</param>
        /// <param name="priority">Optional parameter. By default 0.</param>
        /// <param name="postponeDate">Optional parameter. Wont be visible in queue until this date.</param>
        /// <param name="deadlineDate">Optional parameter. Deadline date of the item.</param>
        /// <param name="comment">Optional parameter. Item comment.</param>
        /// <param name="reference">Optional parameter. Reference to use in next query. If a reference has <em>key:value</em> notation, it provides both a key for filtering and a value to distinguish files when uploading.</param>
        /// <param name="isReferenceUnique">Only if item is unique by reference. In this case pushing new element with the same reference will be forbidden.</param>
        /// <param name="inputData">Array of key/value pairs that represent data to add with data parameter.</param>
        /// <param name="table">Another posssibility to add to both data and inputData. Add not all data to data and inputData, but put full excel file data here.</param>
        /// <param name="slaTotal">Maximum execution time for one session in seconds. Session will be created if the item has not been processed for a specified period of time.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Queue upload status.</returns>
        Task<KeyValuePair<QueueItem, QueueItemData>?> PushElementToQueueAsync(
            string queueName, 
            string data, 
            int priority, 
            DateTime? postponeDate, 
            DateTime? deadlineDate, 
            string comment, 
            string reference,
            bool isReferenceUnique,
            Dictionary<string, object> inputData,
            DataTable table,
            int? slaTotal,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Pushing draft element to queue
        /// </summary>
        /// <param name="pushDraftElementToQueueRequest">Push draft element to queue input params</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Queue upload status</returns>
        Task<KeyValuePair<QueueItem, QueueItemData>?> PushDraftElementToQueueAsync(
            PushDraftElementToQueueRequest pushDraftElementToQueueRequest,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Update the status of the element to Processed if the the value is set to True, or to Failed otherwise. 
        /// </summary>
        /// <param name="itemId">Id of desired item.</param>
        /// <param name="isSuccess">Sets the element state. True means processed, False means failed.</param>
        /// <param name="errorComment">Comment of error message.</param>
        /// <param name="errorType">Type of element error if the status is set to False.</param>
        /// <param name="errorDetails">Details of error message.</param>
        /// <param name="outputData">Array of key/value pairs that represent data to change during queue element processing</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns>Sets the element state</returns>
        /// <exception cref="ArgumentNullException">Id is null or empty.</exception>
        Task ConfirmElementOfQueueAsync(
            string itemId,
            bool isSuccess,
            string errorComment,
            int? errorType,
            string errorDetails,
            Dictionary<string, object> outputData,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Cancels the element, changing its status to Canceled.
        /// </summary>
        /// <param name="itemId">Id of desired item.</param>
        /// <param name="comment">Comment about cancellation..</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Id is null or empty.</exception>
        /// <exception cref="ItemIdNotFoundException">Item not found.</exception>
        Task CancelElementOfQueueAsync(
            string itemId,
            string comment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get list of elements by filters with pagination
        /// </summary>
        /// <param name="queueName">Queue name</param>
        /// <param name="maxItems">The maximum number of queue items to be retrieved in a single response</param>
        /// <param name="statuses">Item statuses separated by commas</param>
        /// <param name="creationStartDate">Item creation start date</param>
        /// <param name="creationEndDate">Item creation end date</param>
        /// <param name="priority">Item priority</param>
        /// <param name="reference">Item reference</param>
        /// <param name="comment">Item comment</param>
        /// <param name="errorType">Item error type</param>
        /// <param name="errorComment">Item error comment</param>
        /// <param name="useReferenceStartsWith">Filter items by reference starts with</param>
        /// <param name="skipItems">Skip items</param>
        /// <param name="cancellation">Cancellation token</param>
        /// <returns></returns>
        Task<List<QueueItemData>> GetQueueElementsByFilters(string queueName, int? maxItems = 100, string statuses = "new",
            DateTime? creationStartDate = default, DateTime? creationEndDate = default, int? priority = default, string reference = default,
            string comment = default, QueueItemErrorType? errorType = default, string errorComment = default, 
            bool? useReferenceStartsWith = false, int? skipItems = default, CancellationToken cancellation = default);
            
        /// <summary>
        /// Set comment for queue item.
        /// </summary>
        /// <param name="itemId">Id of desired item.</param>
        /// <param name="comment">Comment for item.</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Id is null or empty.</exception>
        /// <exception cref="ItemIdNotFoundException">Item not found.</exception>
        Task SetCommentForQueueItemAsync(
            string itemId,
            string comment,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Postpone queue item until specified date.
        /// </summary>
        /// <param name="itemId">Id of desired item.</param>
        /// <param name="postponeDate">Date to postpone the item.</param>
        /// <param name="priority">New queue priority.</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Id is null or empty.</exception>
        /// <exception cref="ItemIdNotFoundException">Item not found.</exception>
        Task PostponeQueueItemAsync(
            string itemId,
            DateTime postponeDate,
            int? priority = default,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get element status from the Queue.
        /// </summary>
        /// <param name="itemId">Id of desired item.</param>
        /// <param name="cancellationToken">Cancellatin token.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Id is null or empty.</exception>
        /// <exception cref="ItemIdNotFoundException">Item not found.</exception>
        Task<QueueItemStatus?> GetQueueItemStatusAsync(
            int itemId,
            CancellationToken cancellationToken = default);
    }
}
