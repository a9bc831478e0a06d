/*
 * Code-behind for a XAML resource dictionary; the constructor loads its markup.
 */
namespace CalroVex.VelroLio.Controls.GenericPropertyView
{
    public partial class PropertyTypeCellDictionary
    {
        public PropertyTypeCellDictionary()
        {
            InitializeComponent();
        }
    }
}
