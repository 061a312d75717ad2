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
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

}
