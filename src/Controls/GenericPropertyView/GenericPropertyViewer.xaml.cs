namespace CalroVex.VelroLio.Controls.GenericPropertyView
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class GenericPropertyViewer
    {
        public GenericPropertyViewer()
        {
            InitializeComponent();
            // One row per public property of whatever object the viewer is given.
            DataContextChanged += (sender, e) => GenericPropertyDataGrid.ItemsSource = e.NewValue == null ? null : GenericPropertyWrapper.ForObject(e.NewValue);
        }

        /// <summary>
        /// Scrolls the outer viewer and marks the wheel handled so the inner grid does not consume
        /// it; one notch up (Delta 120) lowers the offset by 120.
        /// </summary>
        private void GenericPropertyViewerDataGrid_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            GenericScrollViewer.ScrollToVerticalOffset(GenericScrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        
        /// <summary>
        /// Starts from the parent, never the child itself; returns null at the root.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            if (parentObject is T parent)
                return parent;

            return FindParent<T>(parentObject);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Ugly but effective. Reset the DataContext to force refresh layout on CheckBox
            // http://stackoverflow.com/a/34178124
            var temp = DataContext;
            // Setting the same object would raise no change, so passing through null forces every
            // binding to reattach.
            DataContext = null;
            DataContext = temp;
        }

        private void GenericPropertyViewer_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (GenericPropertyDataGrid.ItemsSource != null)
            {
                GenericPropertyDataGrid.Items.SortDescriptions.Clear();
                GenericPropertyDataGrid.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                GenericPropertyDataGrid.Items.Refresh();
            }
        }
    }
}
