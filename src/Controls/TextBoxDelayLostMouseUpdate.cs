namespace CalroVex.VelroLio.Controls
{
    using System.Windows.Controls;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Data;

    // https://stackoverflow.com/questions/6128347/wpf-to-delay-updatesourcetrigger-propertychanged-let-it-do-the-update-every-2-se/25214982
    // #25214982
    public class TextBoxDelayLostMouseUpdate : TextBox
    {
        /// <summary>
        /// Each text change replaces this timer, so the source updates once, 200 ms after the last
        /// change.
        /// </summary>
        private Timer _timer;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter commits at once only for single-line boxes.
            if (!AcceptsReturn)
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    var exp = GetBindingExpression(TextProperty);
                    exp?.UpdateSource();
                }
            }

            base.OnKeyDown(e);
        } // eo OnKeyDown

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving with the mouse commits only while the box has focus.
            if (!IsFocused)
                return;

            var exp = GetBindingExpression(TextProperty);
            exp?.UpdateSource();
        } // eo OnMouseLeave        

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            var bindingExpression = GetBindingExpression(TextProperty);

            if (CanBind(bindingExpression))
            {
                _timer?.Dispose();
                // The callback runs on a thread-pool thread, so UpdateSource goes through the
                // Dispatcher; CanBind is checked again because the binding may have changed state
                // during the delay. The callback disposes its own timer, never a newer one.
                Timer timer = null;
                _timer = timer = new Timer(o =>
                {
                    if(CanBind(bindingExpression))
                        Dispatcher.Invoke(() => bindingExpression?.UpdateSource());
                    timer.Dispose();
                }, null, Timeout.Infinite, Timeout.Infinite);
                timer.Change(200, Timeout.Infinite);
            } // eo if

            base.OnTextChanged(e);
        } // eo OnTextChanged

        private bool CanBind(BindingExpression bindingExpression)
        {
            if (bindingExpression == null) return false;

            //  At design-time, the binding expression
            //  does not seem to have a parent binding.
            if (bindingExpression.ParentBinding == null) return false;

            //  null data items cause problems.
            if (bindingExpression.DataItem == null) return false;

            //  Inactive bindings cause problems.
            if (bindingExpression.Status != BindingStatus.Active) return false;

            //  Bindings with PropertyChanged update trigger set do not work.
            if (bindingExpression.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
                return false; // update is already immediate        

            return true;
        }
    } // eoc
}
