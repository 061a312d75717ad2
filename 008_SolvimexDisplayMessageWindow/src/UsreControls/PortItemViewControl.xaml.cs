/*
 * Declares a user control with a bindable BoundItems property holding an observable list of
 * name-to-DisplayDevice pairs. The property is backed by a dependency property, so it can be a
 * binding target.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Solvimex.Display.MessageWindow.Base;

namespace Solvimex.Display.MessageWindow.UsreControls
{
	/// <summary>
	/// PortItemViewControl.xaml の相互作用ロジック
	/// </summary>
	public partial class PortItemViewControl : UserControl
	{
		/// <summary>
		/// Registered with no default value and no change callback, so BoundItems is null until
		/// set, and setting it runs no code in the control.
		/// </summary>
		public static readonly DependencyProperty BoundItemsProperty =
			DependencyProperty.Register( "BoundItems",
										 typeof(ObservableCollection<KeyValuePair<string, Defines.DisplayDevice>>),
										 typeof(PortItemViewControl),
										 new FrameworkPropertyMetadata( (PropertyChangedCallback)null ) );

		public PortItemViewControl()
		{
			this.InitializeComponent();
		}

		public ObservableCollection<KeyValuePair<string, Defines.DisplayDevice>> BoundItems
		{
			get
			{
				return (ObservableCollection<KeyValuePair<string, Defines.DisplayDevice>>)GetValue( BoundItemsProperty );
			}
			set
			{
				SetValue( BoundItemsProperty, value );
			}
		}
	}
}
