/*
 * Exposes resource keys for cursors kept in the paired XAML dictionary, so code and markup can
 * look up the same cursor resources.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace UI.Styles
{
    public sealed partial class Cursors : ResourceDictionary
    {
        public Cursors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CallerMemberName fills caller with the initializing property's name, e.g. "DragCursor",
        /// making each key unique under this type.
        /// </summary>
        private static ComponentResourceKey CreateResourceKey([CallerMemberName] string? caller = null)
        {
            return new ComponentResourceKey(typeof(Cursors), caller!);
        }

        public static ResourceKey DragCursor { get; } = CreateResourceKey();
        public static ResourceKey GrabCursor { get; } = CreateResourceKey();
    }
}
