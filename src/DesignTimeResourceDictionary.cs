/*
 * Hides the inherited Source so that a dictionary loads only through DesignTimeSource, and only
 * inside the XAML designer. The check reads the default value of the IsInDesignMode property's
 * metadata, which is true when the code is hosted by the designer. At runtime, setting
 * DesignTimeSource only stores the string.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace CalroVex.VelroLio
{
    public abstract class DesignTimeResourceDictionary : ResourceDictionary
    {
        private string _designTimeSource;

        public new string DesignTimeSource
        {
            get { return _designTimeSource; }
            set
            {
                _designTimeSource = value;
                if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                {
                    // The Uri(string) constructor needs an absolute URI such as a pack URI, so a
                    // relative string throws here.
                    base.Source = new Uri(_designTimeSource);
                }
            }
        }

        /// <summary>
        /// Reading or writing Source through this type always throws, which pushes callers to
        /// DesignTimeSource.
        /// </summary>
        public new Uri Source
        {
            get { throw new Exception("Use DesignTimeSource instead Source!"); }
            set => throw new Exception("Use DesignTimeSource instead Source!");
        }
    }
}
