/*
 * A Freezable that exposes one object-valued dependency property, Data, so it can sit in resources
 * and be bound like an element.
 */
namespace CalroVex.VelroLio.Controls
{
    using System.Windows;

    public class BindingProxy : Freezable
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        #region Overrides of Freezable

        /// <summary>
        /// Freezable requires subclasses to supply a new instance of their own type for cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
