/*
 * Attaches to a TextBox so that a double-click selects all of its text. The handler is added when
 * the behavior is attached and removed when it detaches, so a detached box no longer holds a
 * reference to the behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CalroVex.VelroLio.Utility
{
    public class DoubleClickBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.MouseDoubleClick +=
                new MouseButtonEventHandler(AssociatedObjectMouseDoubleClick);
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDoubleClick -=
                new MouseButtonEventHandler(AssociatedObjectMouseDoubleClick);
            base.OnDetaching();
        }

        /// <summary>
        /// Selecting all replaces the default double-click action, which selects a single word.
        /// </summary>
        private void AssociatedObjectMouseDoubleClick(object sender, RoutedEventArgs routedEventArgs)
        {
            AssociatedObject.SelectAll();
        }
    }
}
