/*
 * Supplies the shared dictionary to the designer. It sets the pack URI only when the designer is
 * running, so at runtime the dictionary stays empty and no load is attempted.
 */
using System.ComponentModel;
using System.Windows;

namespace CalroVex.VelroLio
{
    /// <summary>
    ///     This is the design time version of the TAResourceDictionary
    /// </summary>
    public class DesignTimeTAResourceDictionary : DesignTimeResourceDictionary
    {
        public DesignTimeTAResourceDictionary()
        {
            if ((bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
            {
                DesignTimeSource =
                    "pack://application:,,,/VelroLio;component/TASharedDictionary.xaml";
            }
        }
    }
}
