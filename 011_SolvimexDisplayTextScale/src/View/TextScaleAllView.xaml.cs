using Solvimex.Display.TextScale.ViewModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Solvimex.Display.TextScale.View;
public partial class TextScaleAllView : UserControl
{
    private TextScaleItemViewModel _viewmodel;

    public TextScaleAllView()
    {
        InitializeComponent();
        // 2019/05/01 修改補償還原時自訂文字大小螢幕會重新抖動
        this.DataContext = null;
        selectview.DataContext = null;
        customview.DataContext = null;
        this.Loaded += TextScaleAllView_Loaded;
    }

    /// <summary>
    /// 當View開啟時，確保資料讀取完成。
    /// </summary>
    private async void TextScaleAllView_Loaded(object sender, RoutedEventArgs e)
    {
        if (!DesignerProperties.GetIsInDesignMode(this))
        {
            mainGrid.Visibility = Visibility.Hidden;
        }
        _viewmodel = TextScaleItemViewModel.Instance;
        _viewmodel.InitializeComponent();

        _viewmodel.PropertyChanged -= _viewmodel_PropertyChanged;
        _viewmodel.PropertyChanged += _viewmodel_PropertyChanged;

        if (_viewmodel.IsReady)
        {
            BindDataContext();
        }
        else
        {
            await LoaderAsync();
        }
    }

    private async void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "IsReady" && _viewmodel.IsReady) //解決德文問題
        {
            await BindDataContextAsync();
        }
    }
    /// <summary>
    /// 初始化資料
    /// </summary>
    private async Task LoaderAsync()
    {
        var progress = new System.Progress<int>();
        progress.ProgressChanged += (object s, int v) =>
        {
        };
        await _viewmodel.InitalizeAsync(progress);
    }

    /// <summary>
    /// 初始化資料
    /// </summary>
    private async Task BindDataContextAsync()
    {
        await Task.Delay(500);
        BindDataContext();
    }

    private void BindDataContext()
    {
        this.DataContext = _viewmodel;
        selectview.DataContext = selectview.DataContext as UserSelectViewModel ?? new UserSelectViewModel();
        (customview.DataContext as DetailPageViewModel)?.Release();
        customview.DataContext = new DetailPageViewModel();
        mainGrid.Visibility = Visibility.Visible;
    }
}
