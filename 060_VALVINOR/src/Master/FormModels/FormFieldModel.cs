using System.Collections.Generic;
using Newtonsoft.Json;

namespace VALVINOR.Master.FormModels
{
    /// <summary>
    /// The form of a draft queue item (PushElement option 1): its fields, sent to the server as JSON.
    /// </summary>
    public class FormFieldModel
    {
        public List<FormFieldVariable> CollectionOfVariables { get; set; } = new();

        public string GetFormFieldJSON() => JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// One form field: its id (the InputData key it is filled from) and its value.
    /// </summary>
    public class FormFieldVariable
    {
        public string Id { get; set; }

        public object Value { get; set; }
    }
}
