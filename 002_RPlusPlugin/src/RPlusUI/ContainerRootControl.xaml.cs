/*
 * Hosts plugin pages in a WPF user control: the Loaded event or the go-to-page command picks a
 * page index, the page is prepared from the shared configuration once and cached, and its renderer
 * is asked to display it. Renderers call back through NavigateTo, which stores the shown element,
 * view model and page setting. The commit, default and help actions and all four can-do checks
 * read that stored state. Until something has been rendered, Model and Page are null, so every
 * can-do check returns true and the Do methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xaml;
using System.Windows.Input;
using RPlusPluginCommon.Interfaces;
using RPlusPlugin.Settings;

namespace RPlusPlugin.RPlusUI
{
    /// <summary>
    /// ContainerRootControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContainerRootControl : UserControl, IPluginContainer
    {
        #region 内部变量
        
        /// <summary>
        /// Model and Page hold what the last NavigateTo call supplied; both stay null until a page
        /// has been rendered.
        /// </summary>
        private IViewModel Model = null;

        private RPlusPluginCommon.Structs.PageSetting Page = null;

        /// <summary>
        /// Cache of pages already prepared, keyed by page index; entries are added on first visit
        /// and never removed.
        /// </summary>
        private Dictionary<Int32, Settings.UIPage> Elements = new Dictionary<int, Settings.UIPage>();

        private void OnGoToPage(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter's text is parsed as an integer, so a missing parameter or
            // non-numeric text throws here.
            int index = int.Parse(e.Parameter.ToString());
            LoadElementByIndex(index);
        }

        private void CanGoToPage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion
        
        public ContainerRootControl()
        {
            InitializeComponent();
        }

        private void LoadElementByIndex(int index)
        {
            Settings.Configration configManager = Settings.Configration.Instance;

            Settings.UIPage targetPage = null;
            // A cached page is reused as is, so its DataContext and command bindings are set only
            // on the first visit.
            var findPage = Elements.TryGetValue(index, out targetPage);
            if (!findPage)
            {
                targetPage = configManager.AppUI[index];
                targetPage.UI.DataContext = targetPage.Model;

                // Adding the model's bindings to the page UI lets commands raised inside the page
                // reach the model's handlers; a model without bindings is skipped.
                var commands = targetPage.Model.Commandbinds;
                if (commands != null)
                {
                    foreach (var cmd in targetPage.Model.Commandbinds)
                    {
                        targetPage.UI.CommandBindings.Add(cmd);
                    }
                }

                Elements.Add(index, targetPage);
            }

            // A fresh PageSetting is built from the page's flags on each render, and the renderer
            // reports back through NavigateTo, either replacing the content or opening a dialog.
            targetPage.Render.Render(targetPage.UI, new RPlusPluginCommon.Structs.PageSetting()
                {   CanCancel = targetPage.CanCancel,
                    CanCommit = targetPage.CanCommit,
                    CanDefault = targetPage.CanDefault,
                    CanHelp = targetPage.CanHelp
                }, targetPage.Model, this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The page at index 0 is shown first when the control loads.
            LoadElementByIndex(0);
        }

        #region IPluginContainer Members


        public bool canDoCancel()
        {
            // Cancel, default and help are allowed when no setting is stored yet or when the
            // stored setting's flag is true.
            return Page == null || Page.CanCancel == true;
        }

        public void DoCommit()
        {
            if (Model != null)
            {
                Model.DoCommit();
            }
        }

        public bool canDoCommit()
        {
            // Commit availability is asked of the view model, not taken from the setting's
            // CanCommit flag.
            return (Model == null || Model.CanDoCommit());
        }

        public void DoDefault()
        {
            if (Model != null)
            {
                Model.DoDefault();
            }
        }

        public bool canDoDefault()
        {
            return Page == null || Page.CanDefault == true;
        }

        public void DoHelp()
        {
            if (Model != null)
            {
                Model.DoHelp();
            }
        }

        public bool canDoHelp()
        {
            return Page == null || Page.CanHelp == true;
        }

        #endregion

        #region IPluginContainer Members


        public UIElement View
        {
            get {
                return this;
            }
        }

        public void NavigateTo(UIElement element, RPlusPluginCommon.Structs.PageSetting setting, IViewModel model)
        {
            // Each null argument leaves its stored value unchanged, so a renderer can switch model
            // and setting while keeping the displayed content, as ShowWindowRender does for
            // dialogs.
            if (element != null)
            {
                this.Content = element;
            }

            if (model != null)
            {
                Model = model;
            }

            if (setting != null)
            {
                Page = setting;
            }
        }

        public UIElement GetCurrentUI()
        {
            return this.Content as UIElement;
        }

        public RPlusPluginCommon.Structs.PageSetting GetCurrentSetting()
        {
            return Page;
        }

        public IViewModel GetCurrentModel()
        {
            return Model;
        }
        #endregion

    }
}
