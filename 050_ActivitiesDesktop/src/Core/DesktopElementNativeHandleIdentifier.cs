/*
 * Serializable identifier that records an element's native window handle. ToObject rebuilds a
 * DesktopUIElementUIA3 by asking WindowsDesktopProvider.SharedAutomation for the element at that
 * handle. DesktopUIElementUIA3.GetIdentifier creates one whenever the element exposes a native
 * handle.
 */
using System;
using System.Runtime.Serialization;
using VALVINOR.Serialization;
using FlaUI.Core;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;

namespace Activities.Desktop.Core
{
    [DataContract]
    public sealed class DesktopElementNativeHandleIdentifier : ISerializableIdentifier<DesktopUIElementUIA3>
    {
        public DesktopElementNativeHandleIdentifier()
        {
        }

        [DataMember]
        public IntPtr Handle { get; set; }

        public DesktopUIElementUIA3 ToObject()
        {
            // A zero handle means none was set or deserialized, so resolution stops here before
            // the automation call.
            if (Handle == IntPtr.Zero)
                throw new InvalidOperationException($"{nameof(Handle)} cannot be null.");

            var automation = WindowsDesktopProvider.SharedAutomation.Value;
            // A window handle identifies its window only while that window exists, so resolution
            // depends on the window still being open.
            var element = automation.FromHandle(Handle);
            return new DesktopUIElementUIA3(element);
        }

        object ISerializableIdentifier.ToObject() => throw new NotImplementedException();
    }
}
