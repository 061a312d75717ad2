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

            IDestinationTypeProvider dtp = serviceProvider.GetService(typeof(IDestinationTypeProvider)) as IDestinationTypeProvider;
            return Converter.Convert(result, dtp.GetDestinationType(), null, null);
        }

    }
}
