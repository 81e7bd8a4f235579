/*
 * Moves a queue item from draft to new status, optionally sending new input data for it, by
 * calling the master server. The connection comes from the constructor when one is supplied and
 * otherwise from the global master connection, which lets callers inject their own
 * IMasterConnection. Execute validates Id first and then waits synchronously for the call.
 */
#nullable enable
using System.Collections.Generic;

using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

using JetBrains.Annotations;

namespace Activities.Queues
{
    [LocalizableScreenName("ChangeElementStatusFromDraftToNewActivity_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ChangeElementStatusFromDraftToNewActivity_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("ChangeElementStatusFromDraftToNewActivity_Representation", typeof(Properties.Resources))]
    [Image(typeof(PushElement), "Activities.Queues.Icons.get_element.svg")]
    [PathIndex(Parents = new[] { 20, 30, 80 })]
    public sealed class ChangeElementStatusFromDraftToNewActivity : QueueActivity
    {
        // Injected connection; it is null when the parameterless constructor is used, and Execute
        // then falls back to MasterConnection.GlobalConnection at run time.
        private readonly IMasterConnection? _connection;

        public ChangeElementStatusFromDraftToNewActivity() : this(null)
        {
        }

        public ChangeElementStatusFromDraftToNewActivity(IMasterConnection? connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// Id of queue item
        /// </summary>
        [LocalizableScreenName("QueueItem_ID_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueItem_ID_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Id { get; set; }

        /// <summary>
        /// Input data for queue item for update
        /// </summary>
        [LocalizableScreenName("InputData_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PushElement_InputData_Description", typeof(Properties.Resources))]
        public Dictionary<string, object?>? InputData { get; set; }

        public override void Execute([CanBeNull] int? optionID)
        {
            // Id is validated through PropertyException.ThrowIfNull before any connection is
            // looked up. The connection is then chosen in order: the injected one, then the global
            // one, and otherwise NotConnectedToMasterException. GetAwaiter().GetResult() blocks
            // like Result but rethrows the task's exception without wrapping it in an
            // AggregateException.
            PropertyException.ThrowIfNull(Id, nameof(Id));
            
            (_connection ?? MasterConnection.GlobalConnection ?? throw new NotConnectedToMasterException()).ChangeElementStatusFromDraftToNew(Id, InputData, CancellationToken).GetAwaiter().GetResult();
        }
    }
}
