/*
 * Implements a drop-down that lets several items be selected at once. The template's list box
 * shows the selection, while SelectedItems is the control's own collection, kept in the order the
 * items appear in the list box. A change on either side is copied to the other. Clicking the
 * control toggles IsDropDownOpen and captures the mouse, so a press outside closes the drop-down
 * again.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UI.Controls;

[TemplatePart(Name = DropDownListBoxPartName, Type = typeof(ListBox))]
public class MultiSelectComboBox : ItemsControl
{
    /// <summary>
    /// Read-only from outside. Only the private setter, used in the constructor, assigns it.
    /// </summary>
    public static readonly DependencyPropertyKey SelectedItemsPropertyKey =
            DependencyProperty.RegisterReadOnly("SelectedItems", 
                                                typeof(ObservableCollection<object>), 
                                                typeof(MultiSelectComboBox), 
                                                new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty IsAnyItemSelectedProperty =
        DependencyProperty.Register(
            "IsAnyItemSelected", 
            typeof(bool), 
            typeof(MultiSelectComboBox), 
            new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsDropDownOpenProperty =
        DependencyProperty.Register(
            "IsDropDownOpen",
            typeof(bool),
            typeof(MultiSelectComboBox),
            new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty WatermarkProperty = 
        DependencyProperty.Register(
        nameof(Watermark),
        typeof(string),
        typeof(MultiSelectComboBox),
        new FrameworkPropertyMetadata(null));

    private const string DropDownListBoxPartName = "PART_DropDownListBox";
    private ListBox _dropDownListBox;

    static MultiSelectComboBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectComboBox), new FrameworkPropertyMetadata(typeof(MultiSelectComboBox)));
    }

    /// <summary>
    /// Gives each instance its own collection, because the registered default is null.
    /// </summary>
    public MultiSelectComboBox()
    {
        if (SelectedItems == null)
        {
            SelectedItems = new ObservableCollection<object>();
        }
        SelectedItems.CollectionChanged += HandleSelectedItemsCollectionChanged;
        MouseUp += HandleMultiSelectComboBoxMouseUp;
        MouseWheel += HandleMultiSelectComboBoxMouseWheel;
    }

    public ObservableCollection<object> SelectedItems
    {
        get { return (ObservableCollection<object>)GetValue(SelectedItemsPropertyKey.DependencyProperty); }
        private set { SetValue(SelectedItemsPropertyKey, value); }
    }

    public bool IsAnyItemSelected
    {
        get { return (bool)GetValue(IsAnyItemSelectedProperty); }
        set { SetValue(IsAnyItemSelectedProperty, value); }
    }

    public bool IsDropDownOpen
    {
        get { return (bool)GetValue(IsDropDownOpenProperty); }
        set { SetValue(IsDropDownOpenProperty, value); }
    }

    public string Watermark
    {
        get { return (string)GetValue(WatermarkProperty); }
        set { SetValue(WatermarkProperty, value); }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The template must contain the list box part. Selections made before the template was
        // applied are copied into it before the SelectionChanged handler is attached, so these
        // adds are not echoed back into SelectedItems.
        _dropDownListBox = (ListBox)GetTemplateChild(DropDownListBoxPartName);

        foreach (object selectedItem in SelectedItems)
        {
            _dropDownListBox.SelectedItems.Add(selectedItem);
        }

        _dropDownListBox.SelectionChanged += HandleDropDownListBoxSelectionChanged;
        // List-box clicks are marked handled so they do not bubble to the control's own MouseUp
        // handler and toggle the drop-down shut while items are being picked.
        _dropDownListBox.MouseUp += HandleDropDownListBoxMouseUp;
    }

    private void HandleDropDownListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_dropDownListBox is null)
        {
            return;
        }

        foreach (object obj in e.AddedItems)
        {
            SelectItem(obj);
        }

        foreach (object obj in e.RemovedItems)
        {
            UnselectItem(obj);
        }

        // While the drop-down is open, capture is taken again after a selection, so a later press
        // outside the control still closes it.
        if (IsDropDownOpen)
        {
            AddClickOutsideOfControlHandler();
        }
    }

    private void HandleDropDownListBoxMouseUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }

    private void HandleSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (_dropDownListBox is null)
        {
            IsAnyItemSelected = SelectedItems.Any();
            return;
        }

        // Add, Remove and Reset are mirrored. The Contains checks elsewhere keep the list box from
        // getting duplicates when it raises its own change.
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
        {
            foreach (object newItem in e.NewItems)
            {
                _dropDownListBox.SelectedItems.Add(newItem);
            }
        }
        if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
        {
            foreach (object oldItem in e.OldItems)
            {
                _dropDownListBox.SelectedItems.Remove(oldItem);
            }
        }

        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            _dropDownListBox.SelectedItems.Clear();
        }

        IsAnyItemSelected = SelectedItems.Any();
    }

    /// <summary>
    /// Capture is taken whether the toggle opened or closed the drop-down.
    /// </summary>
    private void HandleMultiSelectComboBoxMouseUp(object sender, MouseButtonEventArgs e)
    {
        IsDropDownOpen = !IsDropDownOpen;
        AddClickOutsideOfControlHandler();
    }

    private void AddClickOutsideOfControlHandler()
    {
        // SubTree capture still delivers mouse input to elements inside the control, while a press
        // anywhere else raises PreviewMouseDownOutsideCapturedElement. Passing true means the
        // handler also receives that event when it is already handled.
        Mouse.Capture(this, CaptureMode.SubTree);
        AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, new MouseButtonEventHandler(HandleClickOutsideOfControl), true);
    }

    private void HandleClickOutsideOfControl(object sender, MouseButtonEventArgs e)
    {
        IsDropDownOpen = false;
        ReleaseMouseCapture();
    }

    private void HandleMultiSelectComboBoxMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Marking the wheel event handled while open stops it from bubbling to ancestors such as
        // an enclosing scroll viewer.
        if (IsDropDownOpen)
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Does nothing until the template is applied, and ignores items that are already selected.
    /// </summary>
    public void SelectItem(object item)
    {
        if (_dropDownListBox is null)
        {
            return;
        }

        if (SelectedItems.Contains(item) is false)
        {
            // Inserts before the first selected item that sits later in the list box. For items A,
            // B, C, D with A and C selected, selecting B counts only A (index 0 is below 1), so B
            // goes to position 1, giving A, B, C. An item not in the list box has index -1 and
            // goes to the front.
            var indexToInsert = SelectedItems
                .TakeWhile(x => _dropDownListBox.Items.IndexOf(x) < _dropDownListBox.Items.IndexOf(item))
                .Count();
            SelectedItems.Insert(indexToInsert, item);
        }
    }

    public void UnselectItem(object item)
    {
        // Checking first means removing an unselected item raises no change notification.
        if (SelectedItems.Contains(item))
        {
            SelectedItems.Remove(item);
        }
    }
}
