/*
 * Stores an MSAA element's native window handle as a data contract and rebuilds a
 * DesktopUIElementMSAA from it through MSAAAutomation.FromHandle. Only the generic ToObject
 * rebuilds an element.
 */
using System;
using System.Runtime.Serialization;
using VALVINOR.Serialization;

namespace Activities.Desktop.Core
{
    [DataContract]
    public sealed class DesktopElementNativeHandleIdentifierMSAA : ISerializableIdentifier<DesktopUIElementMSAA>
    {
        [DataMember]
        public IntPtr Handle
        {
            get;
            set;
        }

        public DesktopUIElementMSAA ToObject()
        {
            // A zero handle means no window was recorded, so there is nothing to rebuild.
            if (Handle == IntPtr.Zero)
            {
                throw new InvalidOperationException($"{nameof(Handle)} cannot be null.");
            }

            var msaaAutomation = new MSAAAutomation();
            return new DesktopUIElementMSAA(msaaAutomation.FromHandle(Handle));
        }

        /// <summary>
        /// The non-generic interface form always throws.
        /// </summary>
        object ISerializableIdentifier.ToObject()
        {
            throw new NotSupportedException();
        }
    }
}
