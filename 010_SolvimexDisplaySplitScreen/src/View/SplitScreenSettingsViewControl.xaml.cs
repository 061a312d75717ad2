/*
 * Binds the settings view to the shared SplitScreenSettingsItemViewModel on Loaded, refreshes its
 * configuration, and then hooks the hosting window's message loop. A custom window message with
 * the profile-change code selects the profile whose index is carried in lParam. The same message
 * with the reload code reloads the profile. Both act only after Loaded has stored the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Solvimex.Display.SplitScreen.ViewModel;

namespace Solvimex.Display.SplitScreen.View
{
    /// <summary>
    /// Interaction logic for SplitScreenSettingsViewControl.xaml
    /// </summary>
    public partial class SplitScreenSettingsViewControl : UserControl
    {
        SplitScreenSettingsItemViewModel _viewmodel;

        public SplitScreenSettingsViewControl()
        {
            InitializeComponent();

            this.DataContext = null;

            this.Loaded += SplitScreenSettingsViewControl_Loaded;
        }

        void SplitScreenSettingsViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            this._viewmodel = SplitScreenSettingsItemViewModel.Instance;
            this._viewmodel.InitializeComponent();
            this.DataContext = this._viewmodel;

            // The refresh command runs only if its CanExecute allows it, so the first update is
            // skipped when the view model is not ready.
            if (this._viewmodel.UpdateSplitScreenConf.CanExecute())
            {
                this._viewmodel.UpdateSplitScreenConf.Execute();
            }

            // FromVisual returns null when the control is not connected to a window, and in that
            // case no hook is added.
            var source = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            if (source != null) { source.RemoveHook(WndProc); source.AddHook(WndProc); }
        }

        private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            if (msg == (int)Modules.SplitScreenSettings.TSUMsg)
            {
                if ((int)wParam == (int)Modules.SplitScreenSettings.TSUMsg_ProfileChange)
                {
                    // lParam carries the profile index, and CanExecute gets the chance to reject
                    // an index before it is applied.
                    int index = (int)lParam;
                    if (this._viewmodel != null)
                    {
                        if (this._viewmodel.UpdateIndexSplitScreenConf.CanExecute(index))
                        {
                            this._viewmodel.UpdateIndexSplitScreenConf.Execute(index);
                        }
                    }
                    
                }else if ((int)wParam == (int)Modules.SplitScreenSettings.TSUMsg_SubReloadProfile)
                {
                    if(this._viewmodel != null)
                    {
                        this._viewmodel.ReloadProfile();
                    }
                }
            }
            // Returning zero without setting handled lets the window go on processing every
            // message normally.
            return System.IntPtr.Zero;
        }
    }
}
