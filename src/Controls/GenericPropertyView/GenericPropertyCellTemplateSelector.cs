/*
 * Chooses the XAML template for a property-grid cell from the wrapped property's type, looking up
 * templates by resource key from the container element. Simple types and enums get a read-only
 * text, checkbox, combo or textbox template. Dictionaries are split by whether the key and value
 * are simple and whether the value is a collection. Other collections get the list template and
 * everything else the object template. IsSimpleType decides what counts as simple, including
 * nullable forms of simple types.
 */
namespace CalroVex.VelroLio.Controls.GenericPropertyView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Converters;

    internal class GenericPropertyCellTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Without a FrameworkElement there is nowhere to look up resources, so null is
            // returned.
            var element = container as FrameworkElement;

            if (element == null)
                return null;

            if (item == null)
                return null;

            if (!(item is GenericPropertyWrapper genericPropertyWrapper))
                return null;

            if (IsSimpleType(genericPropertyWrapper.PropertyType) || genericPropertyWrapper.IsEnum)
            {
                // The read-only check comes first, so a get-only bool or enum still shows as plain
                // text rather than a checkbox or combo.
                if (genericPropertyWrapper.GetOnly)
                    return element.FindResource("TextOnly") as DataTemplate;

                if (genericPropertyWrapper.PropertyType == typeof(bool))
                    return element.FindResource("BoolCheckbox") as DataTemplate;

                if (genericPropertyWrapper.IsEnum)
                    return element.FindResource("EnumCombo") as DataTemplate;

                return element.FindResource("TextBox") as DataTemplate;
            }
            
            if (genericPropertyWrapper.IsCollection)
            {
                if (genericPropertyWrapper.IsDictionary)
                {
                    var collectionInterfaces = new[] { typeof(ICollection), typeof(ICollection<>) };
                    // Treats a dictionary property as a generic type whose first two type
                    // arguments are the key and the value.
                    var keyType = genericPropertyWrapper.PropertyType.GetGenericArguments()[0];
                    var valueType = genericPropertyWrapper.PropertyType.GetGenericArguments()[1];

                    // Examples:
                    // System.Collections.Generic.IDictionary<string, double>
                    // System.Collections.Generic.IDictionary<string, MyClass>
                    // System.Collections.Generic.IDictionary<string, System.Collections.Generic.IList<MyClass>>

                    if (IsSimpleType(keyType) && !IsSimpleType(valueType))
                    {
                        // Value types that are or implement ICollection or ICollection<T>, such as
                        // IList<MyClass>, get the list variant.
                        if (valueType.GetInterfaces().Append(valueType).Any(t => collectionInterfaces.Any(i => i == t || t.IsGenericType && i == t.GetGenericTypeDefinition())))
                            return element.FindResource("DictionaryListSimpleKey") as DataTemplate;

                        // Simple key with a non-collection value, e.g. IDictionary<string,
                        // MyClass>.
                        return element.FindResource("DictionarySimpleKey") as DataTemplate;
                    }

                    // A complex key with a simple value reuses the simple-key template.
                    if (!IsSimpleType(keyType) && IsSimpleType(valueType))
                        return element.FindResource("DictionarySimpleKey") as DataTemplate;

                    if (!IsSimpleType(keyType) && !IsSimpleType(valueType))
                    {
                        if (valueType.GetInterfaces().Append(valueType).Any(t => collectionInterfaces.Any(i => i == t || t.IsGenericType && i == t.GetGenericTypeDefinition())))
                            return element.FindResource("DictionaryList") as DataTemplate;

                        return element.FindResource("Dictionary") as DataTemplate;
                    }
                }

                // Reached by non-dictionary collections, and also by dictionaries whose key and
                // value are both simple, such as IDictionary<string, double>, because none of the
                // three dictionary branches matches that case.
                return element.FindResource("List") as DataTemplate;
            }

            return element.FindResource("Object") as DataTemplate;
        }

        public static bool IsSimpleType(Type type)
        {
            if (type.IsPrimitive)
                return true;

            // The list is rebuilt on every call, including each recursive call for a nullable
            // type.
            var simpleTypes = new List<Type>
            {
                typeof(Enum),
                typeof(string),
                typeof(decimal),
                typeof(float),
                typeof(int),
                typeof(double),
                typeof(DateTime),
                typeof(DateTimeOffset),
                typeof(TimeSpan),
                typeof(Guid)
            };

            // GetTypeCode returns a non-Object code for primitives, string, decimal, DateTime and
            // concrete enums, so many entries are covered by this second test. Guid, TimeSpan and
            // DateTimeOffset report TypeCode.Object and depend on the list.
            if (simpleTypes.Contains(type) || Type.GetTypeCode(type) != TypeCode.Object)
                return true;

            // Nullable types report TypeCode.Object, so they are unwrapped here. Example: int? is
            // not in the list, unwraps to int, int is primitive, so the result is true.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                return IsSimpleType(type.GetGenericArguments()[0]);

            return false;
        }
    }
}
