/*
 * Binds the install view to the shared SplitScreenInstallItemViewModel instance on Loaded,
 * initializing it first and leaving DataContext null until then.
 */
using System.Windows;
using System.Windows.Controls;
using Solvimex.Display.SplitScreen.ViewModel;

namespace Solvimex.Display.SplitScreen.View
{
    /// <summary>
    /// Interaction logic for SplitScreenInstallViewControl.xaml
    /// </summary>
    public partial class SplitScreenInstallViewControl : UserControl
    {
        public SplitScreenInstallViewControl()
        {
            InitializeComponent();

            this.DataContext = null;

            this.Loaded += SplitScreenInstallViewControl_Loaded;
        }

        void SplitScreenInstallViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewmodel = SplitScreenInstallItemViewModel.Instance;
            // This runs on every Loaded, so the shared view model is initialized again each time
            // the control reloads.
            viewmodel.InitializeComponent();
            this.DataContext = viewmodel;

        }
    }
}
