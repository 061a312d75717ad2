/*
 * Keeps at most one help window alive. GetInstance creates it lazily under a lock, ShowToForgound
 * shows and activates it, and the OK button closes it. After the window unloads, the stored
 * instance is cleared, so the next GetInstance builds a new window, because a closed WPF window
 * cannot be shown again.
 */
using Solvimex.Display.SplitScreen.Properties;
using System;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Controls;

namespace Solvimex.Display.SplitScreen.View
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// sigleton instance
        /// </summary>
        static HelpWindow _instance = null;

        /// <summary>
        /// Mutex object
        /// </summary>
        static private Object _mutex = new Object();

        /// <summary>
        /// Constructor (private)
        /// </summary>
        private HelpWindow()
        {
            InitializeComponent();

            // event handler setting
            this.Loaded += HelpWindow_Loaded;
            // Unloaded fires after Close, and that handler is where the singleton reference is
            // dropped.
            this.Unloaded += HelpWindow_Unloaded;

            // set title name
            Title = Properties.Resources.IDS_BTN_HELP;
        }

        /// <summary>
        /// get sigleton instance
        /// </summary>
        /// <returns>instance</returns>
        static public HelpWindow GetInstance()
        {
            // The lock makes the null check and the creation one step, so two callers cannot each
            // build a window.
            lock (_mutex)
            {
                if (_instance == null)
                {
                    _instance = new HelpWindow();
                }
            }

            return _instance;
        }

        /// <summary>
        /// show window and move to foreground
        /// </summary>
        public void ShowToForgound()
        {
            Show();
            // Activate follows Show so that a window that was already open is also brought to the
            // foreground.
            Activate();
        }

        /// <summary>
        /// event handler for Unloaded.
        /// </summary>
        private void HelpWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (_mutex)
            {
                // Clearing under the same lock as GetInstance keeps a caller from being handed the
                // closed window.
                _instance = null;
            }
        }


        /// <summary>
        /// event handler for loaded.
        /// </summary>
        private void HelpWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing
        }

        /// <summary>
        /// event handler of OK button.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
