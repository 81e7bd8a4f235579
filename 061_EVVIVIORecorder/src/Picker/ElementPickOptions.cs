using System.Reactive.Linq;

namespace EVVIVIO.Recorder.Picker
{
    /// <summary>
    /// Options to specify how an element should be picked.
    /// </summary>
    public sealed record ElementPickOptions
    {
        /// <summary>
        /// One shared observable that emits false once and completes, so by default the selection
        /// is never canceled.
        /// </summary>
        private static readonly IObservable<bool> _neverIgnoreSelection = Observable.Return(false);

        /// <summary>
        /// Specifies whether only the root element that is under the pointer should be picked instead of any descendant as well.
        /// </summary>
        public bool RootElementOnly
        {
            get;
            init;
        }

        /// <summary>
        /// An observable that emits <see langword="false"/> if the picking selection should be made
        /// and <see langword="true"/> if it should be canceled instead.
        /// </summary>
        public IObservable<bool> IgnoreSelection
        {
            get;
            init;
        }

        /// <summary>
        /// Creates a new <see cref="ElementPickOptions"/>.
        /// </summary>
        public ElementPickOptions()
        {
            // Set in the constructor so that an object initializer can still replace it through
            // init.
            IgnoreSelection = _neverIgnoreSelection;
        }
    }
}
