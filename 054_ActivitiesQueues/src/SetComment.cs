using Activities.Queues.Core;
using Activities.Queues.Properties;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.Exceptions;
using VALVINOR.Logic;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Activities.Queues
{
    /// <summary>
    /// Activity to set a comment in an item of queue
    /// </summary>
    [LocalizableScreenName(nameof(Resources.SetComment_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SetComment_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SetComment_Representation), typeof(Resources))]
    [Image(typeof(SetComment), "Activities.Queues.Icons.set_comment.svg")]
    [PathIndex(20, 30, 70)]
    public class SetComment : QueueActivity, IValidatableActivity
    {
        /// <summary>
        /// Connection to Robot application.
        /// </summary>
        private readonly IMasterConnection _connection;

        /// <summary>
        /// Initializes an instance of the <see cref="SetComment"/> class.
        /// </summary>
        public SetComment() : this(null)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="SetComment"/> class.
        /// </summary>
        /// <param name="connection">Connection to Robot application</param>
        public SetComment(IMasterConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The <see cref="QueueItemData"/> whose comment will be set
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueActivity_ItemData_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueActivity_ItemData_Description), typeof(Resources))]
        [IsRequired(true)]
        public QueueItemData ItemData { get; set; }

        /// <summary>
        /// The comment what will be set in the queue item
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Comment_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SetComment_Comment_Description), typeof(Resources))]
        [IsRequired(true)]
        public QueueItemComment Comment { get; set; }

        /// <summary>
        /// Executing the activity.
        /// </summary>
        /// <param name="optionID">id of <see cref="LocalizableOptionListAttribute"/></param>
        /// <exception cref="NotConnectedToMasterException">Thrown if not connected to the robot application.</exception>
        public override void Execute(int? optionID)
        {
            // An injected connection is used first, then the global one. The step throws when
            // neither exists, before Comment or ItemData is read.
            IMasterConnection connectionTo = this._connection ?? MasterConnection.GlobalConnection ?? throw new NotConnectedToMasterException();

            // The comment is checked again at run time because its value can differ from what
            // Validate saw at design time. A null Comment throws here.
            if (this.Comment.IsInvalid)
            {
                throw new InvalidOperationException(this.Comment.GetValidationMessage());
            }

            // This local ID is the queue item's Id taken from ItemData, and ItemData must not be
            // null.
            string ID = this.ItemData.Id.ToString();

            // The server receives OriginString, the comment text as entered.
            connectionTo.SetCommentForQueueItemAsync(ID, this.Comment.OriginString, this.CancellationToken).Wait();
        }

        /// <inheritdoc cref="IValidatableActivity.Validate(IEnumerable{StepPropertyValue})"/>
        public IEnumerable<InvalidDataInfo> Validate(IEnumerable<StepPropertyValue> values)
        {
            // The values must be non-null, but because this is an iterator method the check only
            // runs once enumeration starts.
            ArgumentNullException.ThrowIfNull(values, nameof(values));

            var comment = values.FirstOrDefault(x => x.PropertyName == nameof(Comment));

            // When no Comment property is present, validation reports nothing.
            if (comment is null)
            {
                yield break;
            }

            // This cast assumes the design-time expression is a QueueItemComment. Any other type
            // throws InvalidCastException, and a null expression makes the IsInvalid read below
            // throw.
            QueueItemComment queueItemComment = (QueueItemComment)comment.Expression;

            if (queueItemComment.IsInvalid)
            {
                yield return new(queueItemComment.GetValidationMessage(), comment.PropertyName);
            }
        }
    }
}
