/*
 * Shows a method's overloads in a popup and tracks which one is selected. The selection is held in
 * a dependency property, while the derived properties SelectedOverload,
 * SelectedOverloadIndexDisplay and HasMultipleOverloads report changes through
 * INotifyPropertyChanged. Opening the popup resets the selection to the first overload. The Up and
 * Down buttons call SelectUp and SelectDown, which cycle through the collection and wrap at both
 * ends.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using VALVINOR.Engine;
using System.Linq;
using Recorder.Extensions;
using Studio.Extensions;
using System;

namespace Studio.Project.Controls
{
    /// <summary>
    /// Interaction logic for MethodInfoPopup.xaml
    /// </summary>
    public partial class MethodInfoPopup : Popup, INotifyPropertyChanged
    {
        /// <summary>
        /// The change callback re-raises PropertyChanged for the two derived properties. They are
        /// plain CLR properties, so bindings to them would otherwise never refresh when the index
        /// changes.
        /// </summary>
        public static readonly DependencyProperty SelectedOverloadIndexProperty =
            DependencyProperty.Register(nameof(SelectedOverloadIndex), typeof(int), typeof(MethodInfoPopup),
                new FrameworkPropertyMetadata(0, (d, e) =>
                {
                    var popup = (MethodInfoPopup)d;

                    popup.NotifyPropertyChange(nameof(SelectedOverloadIndexDisplay));
                    popup.NotifyPropertyChange(nameof(SelectedOverload));
                }));

        public static readonly DependencyProperty PositionProperty =
           DependencyProperty.Register(nameof(Position), typeof(Point), typeof(MethodInfoPopup), new PropertyMetadata(new Point(0, 0)));

        private bool _hasMultipleOverloads;

        public MethodInfoPopup()
        {
            Overloads = new ObservableCollection<MethodInfoItemImpl>();
            // HasMultipleOverloads is recomputed on every add, remove or reset, so it always
            // matches the current Count.
            Overloads.CollectionChanged += (s, e) => HasMultipleOverloads = Overloads.Count > 1;

            InitializeComponent();

            // WPF runs the change callback only when the value actually differs. Setting the index
            // to 0 when it is already 0 raises nothing, so SelectedOverload is notified explicitly
            // to show the newly filled overloads.
            Opened += (s, e) =>
            {
                SelectedOverloadIndex = 0;

                if (Overloads.Count > 0)
                {
                    NotifyPropertyChange(nameof(SelectedOverload));
                }
            };
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public ObservableCollection<MethodInfoItemImpl> Overloads { get; }

        /// <summary>
        /// XAML bindings and direct SetValue calls write the dependency property without passing
        /// through this setter, so they bypass the Clip.
        /// </summary>
        public int SelectedOverloadIndex
        {
            get => (int)GetValue(SelectedOverloadIndexProperty);
            set => SetValue(SelectedOverloadIndexProperty, value.Clip(0, Overloads.Count));
        }

        /// <summary>
        /// Returns null while the collection is empty. Otherwise it indexes with the stored
        /// SelectedOverloadIndex.
        /// </summary>
        public MethodInfoItemImpl? SelectedOverload =>
            Overloads.Count > 0
                ? Overloads[SelectedOverloadIndex]
                : null;

        /// <summary>
        /// One-based for display, so index 0 is shown as 1.
        /// </summary>
        public int SelectedOverloadIndexDisplay => SelectedOverloadIndex + 1;

        public bool HasMultipleOverloads
        {
            get => _hasMultipleOverloads;
            private set
            {
                _hasMultipleOverloads = value;
                NotifyPropertyChange(nameof(HasMultipleOverloads));
            }
        }

        public Point Position
        {
            get => (Point)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Wraps from the first overload to the last. For example, with 3 overloads and index 0, i
        /// is -1, so the index becomes 2.
        /// </summary>
        public void SelectUp()
        {
            var i = SelectedOverloadIndex - 1;

            if (i < 0)
            {
                SelectedOverloadIndex = Overloads.Count - 1;
            }
            else
            {
                SelectedOverloadIndex = i;
            }
        }

        /// <summary>
        /// Wraps from the last overload to the first. For example, with 3 overloads and index 2, (2
        /// + 1) % 3 gives 0.
        /// </summary>
        public void SelectDown()
        {
            SelectedOverloadIndex = (SelectedOverloadIndex + 1) % Overloads.Count;
        }

        protected void NotifyPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dispatches on the button's string Tag. Any tag other than "Up" or "Down" is ignored and
        /// leaves the event unhandled. Marking it handled stops the click from routing further.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button btn
                && btn.Tag is string tag)
            {
                switch (tag)
                {
                    case "Up":
                        {
                            SelectUp();
                            e.Handled = true;
                        }
                        break;
                    case "Down":
                        {
                            SelectDown();
                            e.Handled = true;
                        }
                        break;
                }
            }
        }
    }
}
