/*
 * Code-behind for a signals DataGrid that lets the user reorder signals by dragging a selected
 * row. Holding the left button while moving over a selected row starts a drag and records that
 * row's index. The drop-target check draws a gold border above or below the hovered row relative
 * to that index. The drop handler stores the target signal and reports Move. Once the drag ends,
 * the view model's Signals collection is reordered. The three _m fields carry this state between
 * handlers.
 */
namespace CalroVex.VelroLio.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using CommonComponents.General;

    public partial class SignalsView
    {
        public SignalsView()
        {
            InitializeComponent();
        }

        private void UIElement_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the grid clears both cell and row selection.
            RealTimeGrid.UnselectAllCells();
            RealTimeGrid.UnselectAll();
        }

        private DataGridRow _mOldRow;
        private int _mOriginalIndex;

        /// <summary>
        /// Starts with the element itself, so a row passed in is returned as is; a null element
        /// returns null.
        /// </summary>
        private static T FindVisualParent<T>(UIElement element) where T : UIElement
        {
            UIElement parent = element;
            while (parent != null)
            {
                if (parent is T correctlyTyped)
                    return correctlyTyped;
                
                parent = VisualTreeHelper.GetParent(parent) as UIElement;
            }
            return null;
        }

        private void OnRealTimeGridCheckDropTarget(object sender, DragEventArgs e)
        {
            // Check for MouseOver only visible rows.
            DataGridRow dataGridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            // Rows whose item is not an ISignal refuse the drop.
            if (dataGridRow == null || !(dataGridRow.Item is ISignal))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            int index = dataGridRow.GetIndex();

            if (_mOldRow != null)
                _mOldRow.BorderThickness = new Thickness(0);

            dataGridRow.BorderBrush = Brushes.Gold;

            // Example: dragging from index 2, hovering index 0 gives -2 and a top border, and
            // index 4 gives a bottom border. Hovering the start row adds no border.
            int dif = index - _mOriginalIndex;

            if (dif < 0)
                dataGridRow.BorderThickness = new Thickness(0, 2, 0, 0);

            if (dif > 0)
                dataGridRow.BorderThickness = new Thickness(0, 0, 0, 2);

            _mOldRow = dataGridRow;
        }

        private ISignal _mTargetItem;

        private void OnRealTimeGridDrop(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            DataGridRow dataGridRow = FindVisualParent<DataGridRow>(e.OriginalSource as UIElement);
            if (dataGridRow != null)
            {
                // Stored for the mouse-move handler, which reads it after DoDragDrop returns.
                _mTargetItem = dataGridRow.Item as ISignal;
                if (_mTargetItem != null)
                    e.Effects = DragDropEffects.Move;
            }

            if (_mOldRow != null)
                _mOldRow.BorderThickness = new Thickness(0, 0, 0, 0);
        }

        private void OnRealTimeGridMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            var dataGridRow = FindVisualParent<DataGridRow>(e.OriginalSource as FrameworkElement);
            if (dataGridRow != null && dataGridRow.IsSelected)
            {
                _mOriginalIndex = dataGridRow.GetIndex();

                ISignalViewModel viewModel = (ISignalViewModel) DataContext;
                ISignal signal = (ISignal) dataGridRow.Item;

                // DoDragDrop blocks until the drag ends, so the code below runs after the drop
                // handler has set _mTargetItem.
                DragDropEffects result = DragDrop.DoDragDrop(dataGridRow, signal, DragDropEffects.Move);

                if (result == DragDropEffects.Move && _mTargetItem != null)
                {
                    // Indices come from the collection, not the grid rows. Example: old 2 and new
                    // 5 move the dragged signal to position 5.
                    int oldIndex = viewModel.Signals.IndexOf(signal);
                    int newIndex = viewModel.Signals.IndexOf(_mTargetItem);

                    if (oldIndex != newIndex)
                        viewModel.Signals.Move(oldIndex, newIndex);

                    // Cleared after each completed move.
                    _mTargetItem = null;
                }
            }
        }
    }
}
