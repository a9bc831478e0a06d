/*
 * Checks that a bound value names an existing file, and optionally that the file has a required
 * extension. The value arrives either as a string or as a BindingExpression. For a
 * BindingExpression, the path string is read by reflection from the binding's data item. Both
 * routes go through CheckForFile, and each of its three results maps to a failure message or a
 * success.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using CalroVex.VelroLio.Properties;

namespace CalroVex.VelroLio.ValidationRules
{
    public class FilePathExistsRule : ValidationRule
    {
        private enum FileCheckEnum
        {
            DoesNotExist,
            Exists,
            ExistsIncorrectExtension
        }

        /// <summary>
        /// Compared with the result of Path.GetExtension, so it needs the leading dot, as in
        /// ".xml". An empty value accepts any extension.
        /// </summary>
        public string Extension { get; set; } = string.Empty;

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // An empty string fails File.Exists and is reported as InvalidPath.
            if (value is string  filePath )
            {
                switch (CheckForFile(filePath, Extension))
                {
                    case FileCheckEnum.DoesNotExist:
                        return new ValidationResult(false, CommonStrings.InvalidPath);

                    case FileCheckEnum.ExistsIncorrectExtension:
                        return new ValidationResult(false, CommonStrings.InvalidExtension);

                    case FileCheckEnum.Exists:
                        return new ValidationResult(true, null);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (!(value is BindingExpression bindingExpression))
            {
                return new ValidationResult(false, "Value is not a known type ");
            }
            
            var dataItem = bindingExpression.DataItem;

            // A null DataItem counts as valid, so an unbound or uninitialised source raises no
            // error.
            if (dataItem == null)
            {
                //Don't process values that are not set during init
                return new ValidationResult(true, null);
            }

            var path = bindingExpression.ParentBinding.Path.Path;

            if (path == null)
            {
                return new ValidationResult(false, "Value is null");
            }

            // GetProperty takes only a single property name. A dotted path such as "A.B" finds no
            // property, and a value that is not a string also ends up null here; both give the
            // unknown-type failure.
            var propertyValue =
                dataItem.GetType().GetProperty(path)?.GetValue(dataItem, null) as string;

            if (propertyValue == null)
            {
                return new ValidationResult(false, "Value is not a known type ");
            }

            switch (CheckForFile(propertyValue, Extension))
            {
                case FileCheckEnum.DoesNotExist:
                    return new ValidationResult(false, CommonStrings.InvalidPath);

                case FileCheckEnum.ExistsIncorrectExtension:
                    return new ValidationResult(false, CommonStrings.InvalidExtension);

                case FileCheckEnum.Exists:
                {
                    return new ValidationResult(true, null);
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private FileCheckEnum CheckForFile(string path, string extension)
        {
            // File.Exists returns false for null, invalid or directory paths, so all of these
            // become DoesNotExist.
            if (File.Exists(path))
            {
                if (!string.IsNullOrEmpty(extension))
                {
                    // The comparison ignores case. For example, with Extension ".XML" and the path
                    // "c:\d\f.xml", both sides become ".xml" and the result is Exists.
                    return Path.GetExtension(path)?.ToLower() == Extension.ToLower()
                               ? FileCheckEnum.Exists
                               : FileCheckEnum.ExistsIncorrectExtension;
                }

                return FileCheckEnum.Exists;
            }

            return FileCheckEnum.DoesNotExist;
        }
    }
}
