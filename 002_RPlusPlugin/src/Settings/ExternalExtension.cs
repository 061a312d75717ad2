/*
 * Loads a separate XAML file named by Path and supplies the loaded object to the property being
 * set. When the target property's type implements ICollection<T> and already holds a collection,
 * the object is added to it and the collection itself is returned, so an external file contributes
 * one item to an existing list. Dependency properties and CLR properties take separate routes that
 * apply the same rule; with no target information, or any other target, the loaded object is
 * returned as is.
 */
using System.Windows;
using System.Windows.Markup;
using System.IO;
using System.Linq;
using System;
using System.Reflection;
using System.Collections.Generic;
using RPlusPluginCommon;
using RPlusPluginCommon.Interfaces;

namespace RPlusPlugin.Settings
{
    [ContentProperty("Path")]
    public class ExternalExtension : MarkupExtension
    {
        public string Path
        {
            get;
            set;
        }

        private Type GetICollection(Type type)
        {
            // The open ICollection<> definition is taken from a closed type so it can be compared
            // with each interface's generic definition; the first match is returned, or null.
            Type collectionType = typeof(ICollection<object>).GetGenericTypeDefinition();

            return type.GetInterfaces()
                .Where(u => u.IsGenericType && u.GetGenericTypeDefinition() == collectionType)
                .FirstOrDefault();
        }

        private object PropertyHandler(object target, PropertyInfo property, Object obj)
        {
            Type propertyType = property.PropertyType;
            Type collectionType = GetICollection(propertyType);

            // A property that is not a collection gets the loaded object assigned directly.
            if (collectionType == null)
            {
                return obj;
            }

            MethodInfo getter = property.GetGetMethod();
            Object collection = getter.Invoke(target, null);

            // A collection property with no instance yet gets the loaded object itself as its
            // value.
            if (collection == null)
            {
                return obj;
            }

            // Add is looked up on the ICollection<T> interface, so it works for any concrete
            // collection class; if the loaded object is not a T, Invoke throws.
            MethodInfo adder = collectionType.GetMethod("Add");
            adder.Invoke(collection, new object[] { obj });

            return collection;
        }

        private object DependencyPropertyHandler(DependencyObject target, DependencyProperty property, object obj)
        {
            Type propertyType = property.PropertyType;
            Type collectionType = GetICollection(propertyType);

            if (collectionType == null)
            {
                return obj;
            }

            // The current value is read with GetValue because the target is a DependencyObject.
            Object collection = target.GetValue(property);
            if (collection == null)
            {
                return obj;
            }

            MethodInfo adder = collectionType.GetMethod("Add");


            adder.Invoke(collection, new object[] { obj });

            return collection;
        }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            Object obj = null;
            // The file is read and parsed each time the extension is evaluated; a relative Path
            // resolves against the process's current directory.
            using (Stream streamPoolRef = System.IO.File.OpenRead(Path))
            {
                obj = System.Windows.Markup.XamlReader.Load(streamPoolRef);
            }

            IProvideValueTarget ipvt = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;

            // Without an IProvideValueTarget service there is no property to inspect, so the
            // loaded object is returned unchanged.
            if (ipvt == null) {
                return obj;
            }

            Object property = ipvt.TargetProperty;
            DependencyProperty dp = property as DependencyProperty;
            // A DependencyProperty target on an object that is not a DependencyObject falls
            // through the PropertyInfo check below and returns the object as is.
            if (dp != null)
            {
                DependencyObject dpObj = ipvt.TargetObject as DependencyObject;
                if (dpObj != null)
                {
                    return DependencyPropertyHandler(dpObj, dp, obj);
                }
            }

            PropertyInfo pif = property as PropertyInfo;
            if (pif != null)
            {
                return PropertyHandler(ipvt.TargetObject, pif, obj);
            }
            
            return obj;
        }

    }
}
