/*
 * Publishes static resource keys for text block styles, built the same way as the icon keys: each
 * property's initializer calls CreateResourceKey, which tags the key with TextBlockStyles and the
 * property's own name. The constructor only loads the companion markup; the keys are static and
 * independent of any instance.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace UI.Styles;

/// <inheritdoc />
public sealed partial class TextBlockStyles
{

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBlockStyles"/> class.
    /// </summary>
    public TextBlockStyles()
    {
        InitializeComponent();
    }

    #region Resources

    /// <summary>
    /// The key for this line is (typeof(TextBlockStyles), "Base"); a key with the same id on
    /// another type does not collide, because ComponentResourceKey equality needs both type and id
    /// to match.
    /// </summary>
    public static ResourceKey Base { get; } = CreateResourceKey();
    public static ResourceKey Bold { get; } = CreateResourceKey();
    public static ResourceKey SemiBold { get; } = CreateResourceKey();
    public static ResourceKey Medium { get; } = CreateResourceKey();
    /// <summary>
    /// The trailing number is just part of the id string, here "Bold16"; no code in this class
    /// reads or parses it.
    /// </summary>
    public static ResourceKey Bold16 { get; } = CreateResourceKey();
    public static ResourceKey Bold14 { get; } = CreateResourceKey();
    public static ResourceKey Bold13 { get; } = CreateResourceKey();
    public static ResourceKey Bold12 { get; } = CreateResourceKey();
    public static ResourceKey SemiBold14 { get; } = CreateResourceKey();
    public static ResourceKey SemiBold13 { get; } = CreateResourceKey();
    public static ResourceKey SemiBold12 { get; } = CreateResourceKey();
    public static ResourceKey SemiBold11 { get; } = CreateResourceKey();

    public static ResourceKey FileCreationPageMiniHeader { get; } = CreateResourceKey();

    public static ResourceKey Medium32 { get; } = CreateResourceKey();
    public static ResourceKey Medium20 { get; } = CreateResourceKey();
    public static ResourceKey Medium16 { get; } = CreateResourceKey();
    public static ResourceKey Medium14 { get; } = CreateResourceKey();
    public static ResourceKey Medium13 { get; } = CreateResourceKey();
    public static ResourceKey Medium12 { get; } = CreateResourceKey();
    public static ResourceKey Medium11 { get; } = CreateResourceKey();

    public static ResourceKey ProjectTemplateItemTitle { get; } = CreateResourceKey();

    public static ResourceKey Normal20 { get; } = CreateResourceKey();
    public static ResourceKey Normal16 { get; } = CreateResourceKey();
    public static ResourceKey Normal14 { get; } = CreateResourceKey();
    public static ResourceKey Normal13 { get; } = CreateResourceKey();
    public static ResourceKey Normal12 { get; } = CreateResourceKey();
    public static ResourceKey Normal11 { get; } = CreateResourceKey();

    public static ResourceKey ProjectTemplateItemDescription { get; } = CreateResourceKey();

    /// <summary>
    /// Creates the resource key.
    /// </summary>
    /// <param name="caller">The caller.</param>
    /// <returns>A <see cref="ComponentResourceKey"/>.</returns>
    private static ComponentResourceKey CreateResourceKey([CallerMemberName] string? caller = null)
    {
        // Using typeof(TextBlockStyles) instead of a shared type keeps these ids apart from the
        // Icons keys even though both classes build ids by the same rule.
        return new ComponentResourceKey(typeof(TextBlockStyles), caller);
    }
    #endregion
}
