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
        selectview.DataContext = new UserSelectViewModel();
        customview.DataContext = new DetailPageViewModel();
        mainGrid.Visibility = Visibility.Visible;
    }
}
public partial class TextScaleAllView : UserControl, IComponentConnector
{
    internal DockPanel mainGrid;

    internal CheckBox checkLetMeAllDisplay;

    internal RadioButton easyradio;

    internal RadioButton detailradio;

    internal Grid contentsGrid;

    internal SelectTextScaleView selectview;

    internal CustomTextScaleView customview;

    private bool _contentLoaded;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        System.Uri resourceLocater = new("/Solvimex.Display.TextScale;component/view/textscaleallview.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                mainGrid = (DockPanel)target;
                break;
            case 2:
                checkLetMeAllDisplay = (CheckBox)target;
                break;
            case 3:
                easyradio = (RadioButton)target;
                break;
            case 4:
                detailradio = (RadioButton)target;
                break;
            case 5:
                contentsGrid = (Grid)target;
                break;
            case 6:
                selectview = (SelectTextScaleView)target;
                break;
            case 7:
                customview = (CustomTextScaleView)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
