/*
 * The Split screen install page: shows what the split screen function does and where it is set
 * up. It has nothing to commit.
 */
using Solvimex.Display.SplitScreen.View;
using Solvimex.Utility.Configuration;

namespace Solvimex.Display.SplitScreen.ViewModel
{
    /// <summary>
    /// SplitScreenInstallItemViewModelのViewModel実体を返す
    /// </summary>
    public class SplitScreenInstallItemViewModelInstance : IItemViewModelInstance
    {
        public IItemViewModel Instance
        {
            get { return SplitScreenInstallItemViewModel.Instance; }
        }
    }

    /// <summary>
    /// 画面分割インストールページのViewModel
    /// </summary>
    public class SplitScreenInstallItemViewModel : SplitScreenItemViewModelBase
    {
        private bool _isinit = false;
        private static readonly SplitScreenInstallItemViewModel _instance = new SplitScreenInstallItemViewModel();

        public static SplitScreenInstallItemViewModel Instance { get { return _instance; } }

        private SplitScreenInstallItemViewModel()
        {
            Name = "SplitScreenInstall";
            NameSpace = "Solvimex.Display";
            IsSupprotedBySystem = true;
        }

        public override void InitializeComponent()
        {
            if (!_isinit)
            {
                _isinit = true;
                Caption = Properties.Resources.Install_Caption;
                ContentObject = new SplitScreenInstallViewControl();
            }
        }
    }
}
