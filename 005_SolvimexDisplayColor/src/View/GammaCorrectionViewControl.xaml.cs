/*
 * Keeps the control without a data context until it loads, then binds it to the shared gamma
 * correction view model.
 */
using System.Windows;
using System.Windows.Controls;
using Solvimex.Display.Color.ViewModel;

namespace Solvimex.Display.Color.View
{
    /// <summary>
    /// GammaCorrectionViewControl.xaml 的互動邏輯
    /// </summary>
    public partial class GammaCorrectionViewControl : UserControl
    {
        public GammaCorrectionViewControl()
        {
            this.InitializeComponent();
            // A local null blocks any data context inherited from a parent until Loaded replaces
            // it.
            base.DataContext = null;
            this.Loaded += GammaCorrectionViewControl_Loaded;
        }

        private void GammaCorrectionViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = GammaCorrectionItemViewModel.Instance;
        }
    }
}
