namespace CalroVex.VelroLio.Controls.GenericPropertyView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// One public property of an object, shown as a row of the GenericPropertyViewer.
    /// </summary>
    public class GenericPropertyWrapper
    {
        private readonly object _target;
        private readonly PropertyInfo _property;

        public GenericPropertyWrapper(object target, PropertyInfo property)
        {
            _target = target;
            _property = property;
        }

        /// <summary>
        /// One wrapper per readable public instance property of the target, indexers left out.
        /// </summary>
        public static List<GenericPropertyWrapper> ForObject(object target)
        {
            return target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => new GenericPropertyWrapper(target, p))
                .ToList();
        }

        public string Name => _property.Name;

        public Type PropertyType => _property.PropertyType;

        public bool IsEnum => PropertyType.IsEnum;

        public Array EnumValues => IsEnum ? Enum.GetValues(PropertyType) : null;

        public bool GetOnly => _property.GetSetMethod() == null;

        public bool IsCollection => typeof(IEnumerable).IsAssignableFrom(PropertyType);

        public bool IsDictionary => PropertyType.IsGenericType && (PropertyType.GetGenericTypeDefinition() == typeof(IDictionary<,>) ||
                                                                   PropertyType.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)));

        /// <summary>
        /// Text typed into a cell is converted to the property's type.
        /// </summary>
        public object Value
        {
            get => _property.GetValue(_target);
            set => _property.SetValue(_target, value is string text && PropertyType != typeof(string)
                                                   ? TypeDescriptor.GetConverter(PropertyType).ConvertFromString(text)
                                                   : value);
        }
    }
}
