/*
 * Binds the template selection control to the shared SplitScreenSettingsItemViewModel instance
 * once the control has loaded, and initializes that view model before it becomes the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Solvimex.Display.SplitScreen.ViewModel;

namespace Solvimex.Display.SplitScreen.View
{
    /// <summary>
    /// Interaction logic for SelectTemplateViewControl.xaml
    /// </summary>
    public partial class SelectTemplateViewControl:UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public SelectTemplateViewControl()
        {
            InitializeComponent();

            // Starts without a DataContext, so bindings stay empty until Loaded supplies the view
            // model.
            this.DataContext = null;

            this.Loaded += SelectTemplateViewControl_Loaded;
        }

        /// <summary>
        /// Event Handler when user control is loaded.
        /// </summary>
        void SelectTemplateViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            var viewmodel = SplitScreenSettingsItemViewModel.Instance;
            viewmodel.InitializeComponent();
            this.DataContext = viewmodel;

        }
    }
}
