using Activities.Queues.Core;
using Activities.Queues.Enums;
using Activities.Queues.Properties;
using VALVINOR;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Core.Attributes;
using VALVINOR.Master.FormModels;
using VALVINOR.Master.Queues;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using ActivityCore = VALVINOR.Core.Activity;
using Attributes = VALVINOR.Core.Attributes;

namespace Activities.Queues
{
    /// <summary>
    /// Activity to push an element into a queue and return its <see cref="QueueItemData"/>
    /// </summary>
    [LocalizableScreenName(nameof(Resources.PushElement_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.PushElement_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.PushElement_Representation), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.PushElement_Option0), nameof(Resources.PushElement_Option1))]
    [Attributes.Image(typeof(PushElement), "Activities.Queues.Icons.push_element.svg")]
    [Attributes.PathIndex(20, 30, 10)]
    public class PushElement : QueueActivity
    {
        private readonly IMasterConnection _connection;
        public PushElement() : this(null)
        {
        }

        [LocalizableScreenName(nameof(Resources.Priority_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_Priority_Description), typeof(Resources))]
        public QueueItemPriority Priority { get; set; } = QueueItemPriority.Middle;

        public PushElement(IMasterConnection connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The name of the queue.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueActivity_QueueName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueActivity_QueueName_Description), typeof(Resources))]
        [Attributes.IsRequired(true)]
        public string QueueName { get; set; }

        /// <summary>
        /// The data of the new queue item that will be pushed into the queue.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.PushElement_Data_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_Data_Description), typeof(Resources))]
        [Attributes.IsRequired(true)]
        [Attributes.Options(new[] { 0 })]
        public string Data { get; set; }

        /// <summary>
        /// The data of the output field
        /// </summary>
        [LocalizableScreenName(nameof(Resources.PushElement_FormField_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_FormField_Description), typeof(Resources))]
        [Attributes.Options(new[] { 1 })]
        public FormFieldModel FormField { get; set; }

        /// <summary>
        /// the postponement date of queue item in queue
        /// </summary>
        [LocalizableScreenName(nameof(Resources.PostponeDate_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_PostponeDate_Description), typeof(Resources))]
        [Attributes.IsDateTimeChooser(true)]
        public DateTime? PostponeDate { get; set; }

        /// <summary>
        /// the deadline date of queue item in queue
        /// </summary>
        [LocalizableScreenName(nameof(Resources.DeadlineDate_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_DeadlineDate_Description), typeof(Resources))]
        [Attributes.IsDateTimeChooser(true)]
        public DateTime? DeadlineDate { get; set; }

        /// <summary>
        /// Generic description about the item.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Comment_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_Comment_Description), typeof(Resources))]
        public string Comment { get; set; }

        /// <summary>
        /// More details about this queue item, such as purchase number, invoice number, etc.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Reference_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_Reference_Description), typeof(Resources))]
        public string Reference { get; set; }

        /// <summary>
        /// Known References only added one time to queue
        /// </summary>
        [LocalizableScreenName(nameof(Resources.PushElement_IsReferenceUnique_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_IsReferenceUnique_Description), typeof(Resources))]
        public bool IsReferenceUnique { get; set; }

        /// <summary>
        /// Input data of the queue item
        /// </summary>
        [LocalizableScreenName(nameof(Resources.InputData_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_InputData_Description), typeof(Resources))]
        public Dictionary<string, object> InputData { get; set; }

        /// <summary>
        /// Input data of the queue item in table format.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.Table_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_Table_Description), typeof(Resources))]
        public DataTable? Table { get; set; }

        /// <summary>
        /// Total sla.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SlaTotal_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PushElement_SlaTotal_Description), typeof(Resources))]
        public int? SlaTotal { get; set; }

        /// <summary>
        /// Variable to store the ID of <see cref="QueueItemData"/>.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueItem_ID_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueItem_ID_Description), typeof(Resources))]
        [Attributes.IsOut(true, false)]
        public string ID { get; set; }

        /// <summary>
        /// Variable to store the <see cref="QueueItemData"/> structure.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueItemData_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueItemData_Description), typeof(Resources))]
        [Attributes.IsOut(true, false)]
        public QueueItemData QueueItemData { get; set; }

        /// <summary>
        /// executing the activity.
        /// </summary>
        /// <param name="optionID">id of <see cref="LocalizableOptionListAttribute"/></param>
        /// <exception cref="NotConnectedToMasterException"> Throws exception if not connected to robot application. </exception>
        public override void Execute(int? optionID)
        {
            // An injected connection takes precedence over the global one, and the step fails
            // before any work when neither is available.
            IMasterConnection masterConnection = _connection ?? MasterConnection.GlobalConnection ?? throw new NotConnectedToMasterException();

            // Option 1 sends the filled-in form draft. No option, or any other value, sends Data
            // as plain text.
            if (optionID.HasValue && optionID == 1)
            {
                PushDraftToQueue(masterConnection);
            }
            else
            {
                PushToQueue(masterConnection);
            }
        }

        private void PushToQueue(IMasterConnection connection)
        {
            // Blocks on the async call through Result, so a failure surfaces wrapped in an
            // AggregateException rather than as the original exception.
            var result = connection.PushElementToQueueAsync(QueueName, Data, (int)Priority, PostponeDate, DeadlineDate, Comment, Reference, IsReferenceUnique, InputData, Table, SlaTotal, CancellationToken).Result;
            // A null result leaves both ID and QueueItemData null instead of throwing.
            ID = result?.Key.Key.ToString();
            QueueItemData = result?.Value;
        }

        private void PushDraftToQueue(IMasterConnection connection)
        {
            // The draft path cannot run without a form, so this fails early before any variable is
            // touched.
            PropertyException.ThrowIfNull(FormField, nameof(FormField));

            foreach (var variable in FormField.CollectionOfVariables)
            {
                // A blank string value is replaced by the InputData entry with the same Id, or by
                // null when InputData has no such key or is not set.
                if (variable.Value is string valueInString && string.IsNullOrEmpty(valueInString))
                {
                    //Map the value from InputData to FormField.CollectionOfVariables
                    variable.Value = InputData?.GetValueOrDefault(variable.Id);
                }

                // This runs after the replacement above, so a value just mapped from InputData is
                // checked again. Any value with at least one null or empty string property is
                // overwritten from InputData, even when other properties are filled. A null Value
                // is also taken from InputData and is not passed to IsAnyNullOrEmptyObject.
                if (variable.Value == null || IsAnyNullOrEmptyObject(variable.Value))
                {
                    variable.Value = InputData?.GetValueOrDefault(variable.Id);
                }
            }

            // The form is serialized only after its variables are filled, so the JSON carries the
            // mapped values.
            string jsonData = FormField.GetFormFieldJSON();

            var request = new PushDraftElementToQueueRequest
            {
                QueueName = QueueName,
                Data = jsonData,
                Priority = (int)Priority,
                PostponeDate = PostponeDate?.ToUniversalTime(),
                DeadlineDate = DeadlineDate?.ToUniversalTime(),
                Comment = Comment,
                Reference = Reference,
                IsReferenceUnique = IsReferenceUnique,
                InputData = InputData == null ? null : JsonConvert.SerializeObject(InputData),
                Table = Table == null ? null : JsonConvert.SerializeObject(Table),
                SlaTotal = SlaTotal.HasValue ? SlaTotal : null
            };

            var result = connection.PushDraftElementToQueueAsync(request, CancellationToken).Result;
            ID = result?.Key.Key.ToString();
            QueueItemData = result?.Value;
        }

        /// <summary>
        /// Returns true as soon as one public string property is null or empty; properties of any
        /// other type are ignored. For a string argument this inspects its properties, not its
        /// text. The argument must not be null.
        /// </summary>
        private bool IsAnyNullOrEmptyObject(object objectValue)
        {
            foreach (PropertyInfo property in objectValue.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(string))
                {
                    string value = (string)property.GetValue(objectValue);
                    if (string.IsNullOrEmpty(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
