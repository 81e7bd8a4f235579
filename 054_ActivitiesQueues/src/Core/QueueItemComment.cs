/*
 * Wraps a comment's text, keeping both the original string and a percent-escaped copy. The escaped
 * copy's length is checked against a fixed limit, and a localized message reporting the limit and
 * the actual length is built when the limit is reached.
 */
namespace Activities.Queues.Core
{
    using Activities.Queues.Properties;

    using System;

    public sealed class QueueItemComment
    {
        private const int MaxLength = 2020;

        private readonly string _originString;

        public QueueItemComment()
            : this(string.Empty)
        {
        }

        public QueueItemComment(string value)
        {
            // A null value is turned into an empty string, so the escape call always gets a string
            // and OriginString is never null.
            if (value == null)
            {
                value = string.Empty;
            }

            _originString = value;
            // Escaping can lengthen text: "a b" becomes "a%20b", five characters, and the length
            // check counts this escaped form.
            Base64Value = Uri.EscapeDataString(value);
        }

        public string Base64Value { get; set; }

        public bool IsInvalid
        {
            get
            {
                // A value of 2020 escaped characters or more counts as invalid, while 2019 passes.
                return Base64Value.Length >= MaxLength;
            }
        }

        public string OriginString
        {
            get
            {
                return _originString;
            }
        }

        public string GetValidationMessage()
        {
            if (!IsInvalid)
            {
                return null;
            }

            return string.Format(Resources.PrepearString_InvalidData_Info, MaxLength, Base64Value.Length);
        }

        public static implicit operator QueueItemComment(string text)
        {
            return new QueueItemComment(text);
        }

    }
}
