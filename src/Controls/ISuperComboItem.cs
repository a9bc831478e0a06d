using System.Windows;

namespace CalroVex.VelroLio.Controls
{
    /// <summary>
    /// This interface provides graphic control items with the ability to hit test.  
    /// </summary>
    public interface ISuperComboItem
    {
        /// <summary>
        /// Hit test selections
        /// </summary>
        /// <param name="pointToCheck">item to test</param>
        /// <returns>found item (null if not found)</returns>
        UIElement HitTestSelection(Point pointToCheck);
    }
}
