using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Solvimex.Display.TextScale.View;
public partial class SelectTextScaleView : UserControl
{
    public SelectTextScaleView()
    {
        InitializeComponent();
        this.Loaded += SelectTextSizeView_Loaded;
    }

    private void SelectTextSizeView_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
    }
}
public partial class SelectTextScaleView : UserControl, IComponentConnector
{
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
        System.Uri resourceLocater = new("/Solvimex.Display.TextScale;component/view/selecttextscaleview.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        _contentLoaded = true;
    }
}
