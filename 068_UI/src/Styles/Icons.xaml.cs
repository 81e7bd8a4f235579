/*
 * Exposes a fixed set of static WPF resource keys, one per property, that markup and code can use
 * to find icon templates and styles registered against this type. Every key is built once, when
 * the static properties are initialized, by CreateResourceKey, which pairs the Icons type with the
 * name of the property that called it. ComponentResourceKey compares by both type and id, so the
 * property name itself is the contract: a dictionary entry resolves only if its key uses the same
 * type and exactly the same spelling.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace UI.Styles;

/// <inheritdoc />
public sealed partial class Icons
{
    /// <summary>
    /// Initializes a new instance of the <see cref="Icons"/> class.
    /// </summary>
    public Icons()
    {
        // InitializeComponent loads whatever the markup half of this partial class declares, so
        // that content exists on this instance only after the constructor returns; the static keys
        // below belong to no instance and exist even if no Icons object is ever created.
        InitializeComponent();
    }

    #region Resources

    /// <summary>
    /// Each initializer calls CreateResourceKey with no argument, so CallerMemberName fills in the
    /// enclosing property's name; for this line the key is (typeof(Icons), "RussiaIconTemplate").
    /// Renaming a property silently changes its key id, and any lookup or dictionary entry still
    /// using the old spelling stops matching without a compile error.
    /// </summary>
    public static ResourceKey RussiaIconTemplate { get; } = CreateResourceKey();
    /// <summary>
    /// Static auto-property initializers run once, in textual order, no later than the first access
    /// to a static member; after that the getter returns the same key object on every read, so
    /// callers compare equal by reference as well as by value.
    /// </summary>
    public static ResourceKey UnitedKingdomIconTemplate { get; } = CreateResourceKey();
    public static ResourceKey SpainIconTemplate { get; } = CreateResourceKey();
    public static ResourceKey BrazilIconTemplate { get; } = CreateResourceKey();
    public static ResourceKey ColumbiaIconTemplate { get; } = CreateResourceKey();
    public static ResourceKey ScriptIconStyle { get; } = CreateResourceKey();
    public static ResourceKey ProjectIconStyle { get; } = CreateResourceKey();
    public static ResourceKey DeleteIconStyle { get; } = CreateResourceKey();
    public static ResourceKey ArrowDownIconStyle { get; } = CreateResourceKey();
    public static ResourceKey ArrowUpIconStyle { get; } = CreateResourceKey();
    public static ResourceKey CheckedIconStyle { get; } = CreateResourceKey();
    public static ResourceKey ReferenceIconStyle { get; } = CreateResourceKey();

    /// <summary>
    /// Blank lines and ordering between declarations have no effect on the keys, since each id
    /// comes only from its own property name and not from its position in the class.
    /// </summary>
    public static ResourceKey EducationIconStyle { get; } = CreateResourceKey();

    public static ResourceKey BookIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CommentsIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ReleaseNotesIconStyle { get; } = CreateResourceKey();

    public static ResourceKey InfoIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CloseIconStyle { get; } = CreateResourceKey();

    public static ResourceKey EvvivioLogoStyle { get; } = CreateResourceKey();

    public static ResourceKey CopyIconStyle { get; } = CreateResourceKey();

    public static ResourceKey PlusSlimIconStyle { get; } = CreateResourceKey();

    public static ResourceKey PlusIconStyle { get; } = CreateResourceKey();

    public static ResourceKey TriangleDownIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OpenFileIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OfflineIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OnlineIconStyle { get; } = CreateResourceKey();

    public static ResourceKey GearIconStyle { get; } = CreateResourceKey();

    public static ResourceKey HotkeyIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ArrowLeftIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SearchIconStyle { get; } = CreateResourceKey();

    public static ResourceKey BigSearchIconStyle { get; } = CreateResourceKey();

    public static ResourceKey EyeClosedV2IconStyle { get; } = CreateResourceKey();

    public static ResourceKey EyeV2IconStyle { get; } = CreateResourceKey();

    public static ResourceKey Chevron1LineSmallRightIconStyle { get; } = CreateResourceKey();

    public static ResourceKey Chevron1LineSmallDownIconStyle { get; } = CreateResourceKey();

    public static ResourceKey Chevron1LineSmallUpIconStyle { get; } = CreateResourceKey();

    public static ResourceKey FilterIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CheckMarkIconStyle { get; } = CreateResourceKey();

    public static ResourceKey FolderIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OpenFolderIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SixDotsIconStyle { get; } = CreateResourceKey();

    public static ResourceKey PinIconStyle { get; } = CreateResourceKey();

    public static ResourceKey PinStrokeIconStyle { get; } = CreateResourceKey();

    public static ResourceKey StartIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ProfilerIconStyle { get; } = CreateResourceKey();

    public static ResourceKey VisualStudioIconStyle { get; } = CreateResourceKey();

    public static ResourceKey GitRepositoryIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OpenProjectLogIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OpenCatalogIconStyle { get; } = CreateResourceKey();

    public static ResourceKey AnalyzeProjectIconStyle { get; } = CreateResourceKey();

    public static ResourceKey DataMasterIconStyle { get; } = CreateResourceKey();

    public static ResourceKey RecorderIconStyle { get; } = CreateResourceKey();

    public static ResourceKey RedoIconStyle { get; } = CreateResourceKey();

    public static ResourceKey UndoIconStyle { get; } = CreateResourceKey();

    public static ResourceKey DebugIconStyle { get; } = CreateResourceKey();

    public static ResourceKey BuildIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SkipIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ResumeIconStyle { get; } = CreateResourceKey();

    public static ResourceKey PauseIconStyle { get; } = CreateResourceKey();

    public static ResourceKey StopIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ChevronTwoLinesRightIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ChevronTwoLinesLeftIconStyle { get; } = CreateResourceKey();

    public static ResourceKey AttentionIconStyle { get; } = CreateResourceKey();

    public static ResourceKey HomeIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SaveIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SaveAsIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CreateFileIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ChevronTwoLinesLeftThickIconStyle { get; } = CreateResourceKey();

    public static ResourceKey LogoIconStyle { get; } = CreateResourceKey();

    public static ResourceKey MinimizeWindowIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CollapseWindowIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ExpandWindowIconStyle { get; } = CreateResourceKey();

    public static ResourceKey EditIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ClickIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CreateIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CalendarIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ErrorIconStyle { get; } = CreateResourceKey();

    public static ResourceKey InIconStyle { get; } = CreateResourceKey();

    public static ResourceKey OutIconStyle { get; } = CreateResourceKey();

    public static ResourceKey AutoIconStyle { get; } = CreateResourceKey();

    public static ResourceKey TimeIconStyle { get; } = CreateResourceKey();

    public static ResourceKey WarningIconStyle { get; } = CreateResourceKey();

    public static ResourceKey GitIconStyle { get; } = CreateResourceKey();

    public static ResourceKey Copy2IconStyle { get; } = CreateResourceKey();

    public static ResourceKey CloseWindowIconStyle { get; } = CreateResourceKey();

    /// <summary>
    /// This name ends in Icon rather than IconStyle, and its key id is exactly
    /// "CreateTemplateIcon"; no suffix convention is applied anywhere, so a dictionary entry must
    /// use this precise spelling to be found through this key.
    /// </summary>
    public static ResourceKey CreateTemplateIcon { get; } = CreateResourceKey();

    public static ResourceKey ChevronTriangleDownIconStyle { get; } = CreateResourceKey();

    public static ResourceKey CollapseIconStyle { get; } = CreateResourceKey();

    public static ResourceKey ExpandIconStyle { get; } = CreateResourceKey();

    public static ResourceKey LinesIconStyle { get; } = CreateResourceKey();

    public static ResourceKey SchemeIconStyle { get; } = CreateResourceKey();

    public static ResourceKey TargetIconStyle { get; } = CreateResourceKey();

    public static ResourceKey TextDecoratorIconStyle { get; } = CreateResourceKey();

    public static ResourceKey TrashIconStyle { get; } = CreateResourceKey();

    public static ResourceKey UploadIconStyle { get; } = CreateResourceKey();

    public static ResourceKey NugetManagerIconStyle { get; } = CreateResourceKey();

    public static ResourceKey DependencyManagerIconStyle { get; } = CreateResourceKey();

    public static ResourceKey WrenchIconStyle { get; } = CreateResourceKey();

    public static ResourceKey NugetIconStyle { get; } = CreateResourceKey();

    /// <summary>
    /// A new key is added by declaring one more property in this same form and nothing else in the
    /// class changes; a lookup through it finds nothing until a dictionary entry exists under the
    /// same type and id.
    /// </summary>
    public static ResourceKey MoreOptionsIconStyle { get; } = CreateResourceKey();

    /// <summary>
    /// Creates the resource key.
    /// </summary>
    /// <param name="caller">The caller.</param>
    /// <returns>A <see cref="ComponentResourceKey"/>.</returns>
    private static ComponentResourceKey CreateResourceKey([CallerMemberName] string? caller = null)
    {
        // The type argument marks the assembly that holds the resource and caller becomes the
        // ResourceId. Every initializer above omits the argument, so the id is always the property
        // name; passing an explicit string would override that name and break the link between
        // property and id.
        return new ComponentResourceKey(typeof(Icons), caller);
    }
    #endregion
}
