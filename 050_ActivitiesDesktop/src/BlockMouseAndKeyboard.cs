using BR.PerformanceProvider;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Resources;
using Desktop.Core.BlockInputProviders;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.BlockMouseAndKeyboard_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.BlockMouseAndKeyboard_Description), typeof(Activities.Desktop.Properties.Resources))]
    [ImageAttribute(typeof(BlockMouseAndKeyboard), "Activities.Desktop.Icons.block_mouse_and_keyboard.svg")]
    [CanHasChilds(true)]
    [IsLoop(true)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Simulator)]
    public sealed class BlockMouseAndKeyboard : DesktopUIBaseActivity, IResettableActivity
    {
        private bool _isStarted;

        public BlockMouseAndKeyboard() : this(null) { }

        /// <summary>
        /// Without a provider the base class's BlockInputProvider is the registered one, the same
        /// that child steps unblock around their own input.
        /// </summary>
        public BlockMouseAndKeyboard(IBlockInputProvider provider) : base(provider)
        {
        }

        public override void Execute(int? optionID)
        {
            // Execute runs again on every loop pass, so Block is called only on the first pass,
            // before the child steps.
            if (!_isStarted)
            {
                BlockInputProvider.Block();
            }
        }

        public override ControlAction Next()
        {
            // The second Next call comes after the children have run. It unblocks input and leaves
            // the loop.
            if (_isStarted)
            {
                Reset();
                return ControlAction.Next;
            }
            else
            {
                // On the first call the flag is set and Default is returned, so the child steps
                // run once inside the blocked state.
                _isStarted = true;
                return ControlAction.Default;
            }
        }

        /// <summary>
        /// Clears the flag and unblocks input, so a later run starts by blocking again.
        /// </summary>
        public void Reset()
        {
            _isStarted = false;
            BlockInputProvider.UnBlock();
        }
    }
}
