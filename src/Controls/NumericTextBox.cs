/*
 * A TextBox for entering numbers. It filters keys in OnKeyDown, selects all text on focus or
 * double-click, and takes focus on the first click instead of placing the caret. Unshifted digits,
 * decimal separators, one minus sign and one exponent letter pass under per-key rules. Editing and
 * arrow keys go to the base class, and Enter moves focus to the enclosing DataGridCell or else to
 * the next element. All other keys are swallowed, and IsIntegerField additionally blocks decimal
 * separators.
 */
namespace CalroVex.VelroLio.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public class NumericTextBox : TextBox
    {
        public NumericTextBox()
        {
            VerticalAlignment = VerticalAlignment.Center;
            Padding = new Thickness(2);
            HorizontalContentAlignment = HorizontalAlignment.Right;
            VerticalContentAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            MinHeight = 22;
            AllowDrop = false;

            if (Width != 60)
                MinWidth = 50;

            // Passing true means these handlers run even after TextBox's own handling has marked
            // the event handled.
            AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
            AddHandler(GotFocusEvent, new RoutedEventHandler(SelectAllText), true);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // FindResource throws if no "ValidationTemplate" resource is reachable from this
            // control.
            Validation.SetErrorTemplate(this, FindResource("ValidationTemplate") as ControlTemplate);
        }

        public static readonly DependencyProperty IsIntegerFieldProperty = DependencyProperty.Register("IsIntegerField", typeof(bool), typeof(NumericTextBox), new PropertyMetadata(false, null));

        public bool IsIntegerField
        {
            get { return (bool)GetValue(IsIntegerFieldProperty); }
            set { SetValue(IsIntegerFieldProperty, value); }
        }

        private static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            // OriginalSource can be an inner part of the template, so the code walks up the visual
            // tree to the owning TextBox.
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focussed, give it the focus and
                    // stop further processing of this click event.
                    textBox.Focus();
                    // Handling the first click stops the TextBox from placing the caret, so the
                    // select-all triggered by gaining focus survives.
                    e.Handled = true;
                }
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBox textBox)
                textBox.SelectAll();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Deleting the whole text or its last character sets a single space instead of
                // leaving the box empty. For example, Backspace on "5" gives " ".
                if (SelectedText == Text || Text.Length == 1)
                {
                    Text = " ";
                    e.Handled = true;
                    return;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only unshifted digits pass here. Shifted digit keys fall through and are swallowed
            // by the final else.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                if (!(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                {
                    e.Handled = false;
                    return;
                }
            }

            if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && e.Key == Key.Oem1)
            {
                e.Handled = false;
                return;
            }

            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal || e.Key == Key.OemComma || e.Key == Key.Oem7)
            {
                // Separators pass on decimal fields and are blocked on integer fields.
                e.Handled = IsIntegerField;
                return;
            }

            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                // A second minus is blocked. When the whole text is selected it is allowed, since
                // the typed key replaces the selection. Example: caret in "-3" blocks it; with
                // "-3" fully selected it passes.
                e.Handled = SelectedText != Text && Text.Contains('-');
                return;
            }

            if (e.Key == Key.E)
            {
                // Same rule for the exponent letter, checked case-insensitively against the
                // existing text.
                e.Handled = SelectedText != Text && Text.ToLower().Contains('e');
                return;
            }

            if (e.Key == Key.Delete || e.Key == Key.Back ||  e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left ||
                e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.Tab)
            {
                e.Handled = false;
                base.OnKeyDown(e);
                return;
            }

            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                // Compares the exact type, so a subclass of DataGridCell is not matched.
                while (parent != null && parent.GetType() != typeof(DataGridCell))
                    parent = VisualTreeHelper.GetParent(parent);

                if (parent != null)
                {
                    if (parent is DataGridCell dataGridCell)
                    {
                        dataGridCell.Focus();
                        e.Handled = true;
                    }
                }
                else
                {
                    // Outside a grid, Enter moves focus to the next element. The key stays
                    // unhandled if focus cannot move.
                    var uie = Keyboard.FocusedElement as UIElement;
                    if (uie != null)
                    {
                        var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                        if (uie.MoveFocus(tRequest))
                            e.Handled = true;
                    }
                }
            }
            else
            {
                // Every other key is marked handled before being passed on to the base class.
                e.Handled = true;
                base.OnKeyDown(e);
            }
        }
    }
}
