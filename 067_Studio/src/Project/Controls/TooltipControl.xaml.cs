/*
 * Code-behind for a user control whose label, a question mark by default, comes with a tooltip.
 * The tooltip text, show duration, label content, label template, vertical alignment and label
 * style are dependency properties that can be set or bound from XAML. Each CLR property only wraps
 * GetValue and SetValue, so an unset value comes from the registered metadata: no tooltip text,
 * 10000 ms duration, "?" content, centered alignment, and no template or style.
 */
using System.Windows;
using System.Windows.Controls;


namespace Studio.Project.Controls
{
    /// <summary>
    ///     TooltipControl.xaml 的交互逻辑
    /// </summary>
    public partial class TooltipControl : UserControl
    {
        /// <summary>
        ///     提示内容属性
        /// </summary>
        public static readonly DependencyProperty TooltipTextProperty = DependencyProperty.Register(
            nameof(TooltipText), typeof(string), typeof(TooltipControl),
            new FrameworkPropertyMetadata(default(string)));

        /// <summary>
        ///     默认提示显示持续时长
        /// </summary>
        private const int _defaultTooltipDurationMs = 10000;

        /// <summary>
        /// Defaults to the 10000 constant. The type is int and there is no validation callback, so
        /// zero or negative values are stored as given.
        /// </summary>
        public static readonly DependencyProperty TooltipShowDurationProperty = DependencyProperty.Register(
            nameof(TooltipShowDuration),
            typeof(int), typeof(TooltipControl),
            new FrameworkPropertyMetadata(_defaultTooltipDurationMs));

        /// <summary>
        ///     默认标签内容
        /// </summary>
        private const string _defaultLabelContent = "?";

        /// <summary>
        ///     提示标签对象属性
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register(
            nameof(LabelContent), typeof(object), typeof(TooltipControl),
            new FrameworkPropertyMetadata(_defaultLabelContent));

        /// <summary>
        ///     标签控件模板属性类
        /// </summary>
        public static readonly DependencyProperty LabelTemplateProperty = DependencyProperty.Register(
            nameof(LabelTemplate), typeof(ControlTemplate), typeof(TooltipControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        ///     用于标签对象的垂直对齐方向
        /// </summary>
        public static readonly DependencyProperty LabelVerticalAlignmentProperty = DependencyProperty.Register(
            nameof(LabelVerticalAlignment), typeof(VerticalAlignment), typeof(TooltipControl),
            new FrameworkPropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        ///     标签样式
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty = DependencyProperty.Register(
            nameof(LabelStyle), typeof(Style), typeof(TooltipControl), new FrameworkPropertyMetadata(null));

        public TooltipControl()
        {
            // Loads the compiled markup for this partial class and builds its child elements, so
            // it must run before the control is used.
            InitializeComponent();
        }

        /// <summary>
        ///     获取或设置工具栏上的提示内容
        /// </summary>
        public string TooltipText
        {
            // Returns null until text is set, since the registered default is null.
            get => (string)GetValue(TooltipTextProperty);
            set => SetValue(TooltipTextProperty, value);
        }

        /// <summary>
        ///     获取或设置显示提示试窗口的时常
        /// </summary>
        public int TooltipShowDuration
        {
            // The unbox to int holds because the property is registered as int, and SetValue
            // rejects values of other types.
            get => (int)GetValue(TooltipShowDurationProperty);
            set => SetValue(TooltipShowDurationProperty, value);
        }

        /// <summary>
        ///     获取或设置提示标签
        /// </summary>
        public object LabelContent
        {
            // Typed object, so the default "?" string can be replaced by any object, not only
            // text.
            get => GetValue(LabelContentProperty);
            set => SetValue(LabelContentProperty, value);
        }

        /// <summary>
        ///     获取或设置提示标签控件模板
        /// </summary>
        public ControlTemplate LabelTemplate
        {
            // Null until a template is set; the metadata default is null.
            get => (ControlTemplate)GetValue(LabelTemplateProperty);
            set => SetValue(LabelTemplateProperty, value);
        }

        /// <summary>
        ///     获取或设置提示标签垂直位置
        /// </summary>
        public VerticalAlignment LabelVerticalAlignment
        {
            // Center when unset.
            get => (VerticalAlignment)GetValue(LabelVerticalAlignmentProperty);
            set => SetValue(LabelVerticalAlignmentProperty, value);
        }

        /// <summary>
        ///     获取或设置标签样式
        /// </summary>
        public Style LabelStyle
        {
            // Null by default, like LabelTemplate.
            get => (Style)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }
    }
}
