/*
 * Turns an enum value into one of two Visibility values by comparing it with the enum member named
 * in a string converter parameter. The reverse direction ignores the incoming value and returns
 * that named member. TrueValue and FalseValue default to Visible and Hidden but can be set on each
 * instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Solvimex.Display.MessageWindow.Converter
{
	/// <summary>
	/// Converter that returns TrueValue when the bound enum value matches the ConverterParameter
	/// </summary>
	/// <example>
	/// Visibility="{Binding Path=TargetValue,Converter={StaticResource cvtEnumVisible},ConverterParameter='ValueA'}" Visible when ValueA
	/// </example>
	public class EnumVisibleConverter : IValueConverter
	{
		public Visibility TrueValue
		{
			get;
			set;
		}

		public Visibility FalseValue
		{
			get;
			set;
		}

		public EnumVisibleConverter() : base()
		{
			TrueValue = Visibility.Visible;
			FalseValue = Visibility.Hidden;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string param = parameter as string;
			if (param == null)
			{
				return DependencyProperty.UnsetValue;
			}
			// A name that is not a member of the bound value's enum type gives UnsetValue instead
			// of letting Enum.Parse throw.
			if (!Enum.IsDefined(value.GetType(), param))
			{
				return DependencyProperty.UnsetValue;
			}
			var parameterValue = Enum.Parse(value.GetType(), param);
			if (value.Equals(parameterValue))
			{
				return TrueValue;
			}
			return FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string param = parameter as string;
			if (param == null)
			{
				return DependencyProperty.UnsetValue;
			}
			return Enum.Parse(targetType, param);
		}
	}
}
