/*
 * Animates a ScrollViewer's vertical offset in eased steps, either to its end or to a given
 * offset. Each public method validates speed, sets the shared IsAnimationRunning flag, and posts a
 * stepping loop to the UI thread. The loop clears the flag when it finishes, so only one animation
 * runs at a time across all scroll viewers.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using System;
using System.Threading.Tasks;

namespace Runner.Extensions
{
    public static class AnimationExtensions
    {
        /// <summary>
        /// Frames are spaced 1000 / 120 ms apart, which integer division makes 8 ms.
        /// </summary>
        private const int Fps = 120;
        private const int OneSecond = 1000;
        /// <summary>
        /// Once the remaining distance is no more than this many units, the loop stops and the
        /// offset is set straight to the target.
        /// </summary>
        private const double MinimumDelta = 10;

        /// <summary>
        /// Shared by every ScrollViewer; while it is true, new scroll requests return without doing
        /// anything.
        /// </summary>
        public static bool IsAnimationRunning { get; private set; }

        public static void SmoothScrollToEnd(this ScrollViewer scrollViewer, double speed)
        {
            // Speed is the fraction of the remaining distance covered in each frame, so it must
            // lie strictly between 0 and 1.
            if (speed is <= 0 or >= 1)
                throw new ArgumentOutOfRangeException(nameof(speed));

            if (IsAnimationRunning)
                return;

            IsAnimationRunning = true;

            // Offset changes must be made on the UI thread, so the loop is marshalled there at
            // Background priority.
            Task.Run(async () =>
            {
                await Dispatcher.UIThread.InvokeAsync(async () =>
                    {
                        await SmoothScrollToEndAsync(scrollViewer, speed);
                    },
                    DispatcherPriority.Background);
            });
        }

        public static void SmoothScrollToPosition(this ScrollViewer scrollViewer,
            double targetOffset,
            double speed,
            Action postAction = null)
        {
            if (speed is <= 0 or >= 1)
                throw new ArgumentOutOfRangeException(nameof(speed));

            if (IsAnimationRunning)
                return;

            IsAnimationRunning = true;

            Task.Run(async () =>
            {
                await Dispatcher.UIThread.InvokeAsync(
                    async () => { await SmoothScrollAsync(scrollViewer, targetOffset, speed); },
                    DispatcherPriority.Normal);

                // Runs after the scroll completes, on the thread-pool task rather than the UI
                // thread.
                postAction?.Invoke();
            });
        }

        private static async Task SmoothScrollAsync(ScrollViewer scrollViewer, double targetOffset, double speed)
        {
            var currentOffset = scrollViewer.Offset.Y;

            // Example: from 0 to 100 at speed 0.5, the steps are 50, 75, 87.5 and 93.75, then the
            // 6.25 gap ends the loop. A target below the current offset skips the loop and is set
            // at once.
            while (targetOffset - currentOffset > MinimumDelta)
            {
                var next = Lerp(currentOffset, targetOffset, speed);
                scrollViewer.Offset = new Avalonia.Vector(0, next);
                currentOffset = next;

                await Task.Delay(OneSecond / Fps);
            }

            scrollViewer.Offset = new Avalonia.Vector(0, targetOffset);
            IsAnimationRunning = false;
        }

        private static async Task SmoothScrollToEndAsync(ScrollViewer scrollViewer, double speed)
        {
            var currentOffset = scrollViewer.Offset.Y;

            // The maximum is re-read on every frame, so content that grows during the animation is
            // still followed.
            while (scrollViewer.ScrollBarMaximum.Length - currentOffset > MinimumDelta)
            {
                currentOffset = Lerp(currentOffset, scrollViewer.ScrollBarMaximum.Length, speed);
                scrollViewer.Offset = new Avalonia.Vector(0, currentOffset);

                await Task.Delay(OneSecond / Fps);
            }

            scrollViewer.ScrollToEnd();

            IsAnimationRunning = false;
        }

        /// <summary>
        /// For example, speed 0.25 from 0 toward 200 gives 50.
        /// </summary>
        private static double Lerp(double current, double target, double by)
        {
            return current * (1 - by) + target * by;
        }
    }
}
