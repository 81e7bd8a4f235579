using System.Collections.Generic;
using System.Linq;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// An implementation of the <see cref="IElementPickerFactory"/> that uses the registered
    /// <see cref="IElementPicker"/>s to create an element picker for a given mode.
    /// </summary>
    public sealed class ElementPickerFactory
        : IElementPickerFactory
    {
        private readonly System.Lazy<System.Collections.Generic.Dictionary<VALVINOR.Recorder.RecorderOrPickerMode, ElementPickerRegistration>> _registrationsLazy;

        /// <summary>
        /// Creates a new <see cref="ElementPickerFactory"/>.
        /// </summary>
        /// <param name="registrations">The registered pickers.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="registrations"/> is <see langword="null"/>.</exception>
        public ElementPickerFactory(System.Collections.Generic.IEnumerable<ElementPickerRegistration> registrations)
        {
            ArgumentNullException.ThrowIfNull(registrations, nameof(registrations));

            // Built on first use, so the registrations are not enumerated until a mode is queried.
            // DistinctBy keeps the first registration for each mode and drops later duplicates,
            // which keeps ToDictionary from throwing.
            _registrationsLazy = new System.Lazy<System.Collections.Generic.Dictionary<VALVINOR.Recorder.RecorderOrPickerMode, ElementPickerRegistration>>(() => registrations.DistinctBy(x => x.PickerMode).ToDictionary(x => x.PickerMode, x => x));
        }

        private System.Collections.Generic.Dictionary<VALVINOR.Recorder.RecorderOrPickerMode, ElementPickerRegistration> Registrations
            => _registrationsLazy.Value;

        /// <inheritdoc cref="IElementPickerFactory.GetRegisteredModes"/>
        public System.Collections.Generic.IEnumerable<VALVINOR.Recorder.RecorderOrPickerMode> GetRegisteredModes()
            => Registrations.Keys;

        /// <inheritdoc cref="IElementPickerFactory.Create"/>
        public IElementPicker Create(VALVINOR.Recorder.RecorderOrPickerMode pickerMode)
        {
            // Modes with no registration are rejected here rather than returning null.
            if (!Registrations.TryGetValue(pickerMode, out var registration))
                throw new System.NotSupportedException($"The {pickerMode} mode is not supported.");

            // The registration's factory is asked on every call; this class caches no picker.
            return registration.Factory.Create();
        }
    }
}
