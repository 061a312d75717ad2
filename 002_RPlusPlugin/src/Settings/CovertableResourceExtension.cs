/*
 * Extends dynamic resource lookup with an optional value converter that is applied once when the
 * XAML is loaded.
 */
using System;
using System.Xaml;
using System.Windows;
using System.Windows.Data;

namespace RPlusPlugin.Settings
{
    public class CovertableResourceExtension : System.Windows.DynamicResourceExtension
    {
        public IValueConverter Converter
        {
            get;
            set;
        }

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            Object result = base.ProvideValue(serviceProvider);

            if (Converter == null)
            {
                return result;
            }

            // With a converter the dynamic result is dropped and the key is resolved once as a
            // static resource, so later resource changes are not followed.
            result = new StaticResourceExtension(ResourceKey).ProvideValue(serviceProvider);

            // The destination type comes from the XAML service when it exists, otherwise Object;
            // the converter gets a null parameter and culture.
            IDestinationTypeProvider dtp = serviceProvider.GetService(typeof(IDestinationTypeProvider)) as IDestinationTypeProvider;
            return Converter.Convert(result, dtp != null ? dtp.GetDestinationType() : typeof(Object), null, null);
        }

    }
}
