/*
 * Shows a page as a modal dialog while the container temporarily points at the dialog's model and
 * setting. The container's current element, setting and model are captured first and handed back
 * after ShowDialog returns. One lazily created CommandBinding for ApplicationCommands.Close is
 * attached only while the dialog is open, and CurrentDialog holds the window for that span, so a
 * Close command raised inside closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using RPlusPluginCommon.Interfaces;
using RPlusPluginCommon.Structs;
using RPlusPluginCommon;
using System.ComponentModel;

namespace RPlusPlugin.RPlusUI
{
    public class ShowWindowRender : IViewRender
    {
        private CommandBinding _CloseBinding;

        private void DataWindow_Closing(object sender, CancelEventArgs e)
        {
            // A Window supplied by the page is hidden instead of closed, so that same instance
            // survives to be shown on later renders.
            e.Cancel = true;
            Window wnd = sender as Window;
            wnd.Dispatcher.Invoke(new Action(() =>
            {
                wnd.Hide();
            }));
        }

        private Window CurrentDialog;

        public void CloseEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            if (CurrentDialog != null)
            {
                CurrentDialog.Close();
            }
        }

        public void CanCloseEventHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private CommandBinding CloseBinding
        {
            get
            {
                if (_CloseBinding == null)
                {
                    _CloseBinding = new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(CloseEventHandler), new CanExecuteRoutedEventHandler(CanCloseEventHandler));
                }

                return _CloseBinding;
            }
        }


        public void Render(UIElement element, PageSetting setting, IViewModel model, IPluginContainer container)
        {
            UIElement currentElement = container.GetCurrentUI();
            PageSetting currentSetting = container.GetCurrentSetting();
            IViewModel currentModel = container.GetCurrentModel();

            // A page element that is already a Window is shown itself; any other element is
            // wrapped in a new Window.
            Window parent = element as Window;
            bool isNewWindow = false;
            if (parent == null)
            {
                parent = new Window();
                parent.Content = element;
                isNewWindow = true;
            }

            // A null element keeps the container's displayed content while making the dialog's
            // model and setting current, so the container's actions reach the dialog page.
            container.NavigateTo(null, setting, model);

            if (!isNewWindow)
            {
                parent.Closing += DataWindow_Closing;
            }

            parent.CommandBindings.Add(CloseBinding);
            CurrentDialog = parent;
            parent.ShowDialog();
            CurrentDialog = null;
            parent.CommandBindings.Remove(CloseBinding);

            if (!isNewWindow)
            {
                parent.Closing -= DataWindow_Closing;
            }

            if (isNewWindow)
            {
                // The wrapper window is discarded, but its Content is cleared first so the page
                // element can be placed in another parent on the next render.
                parent.Content = null;
            }

            // Restores the captured state; a value captured as null is ignored by NavigateTo, so
            // the dialog's model or setting then stays current.
            container.NavigateTo(currentElement, currentSetting, currentModel);
        }
    }
}
