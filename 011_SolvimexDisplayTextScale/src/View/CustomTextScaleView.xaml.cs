using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using Solvimex.Display.TextScale.UserControls;
using Solvimex.Utility.View.Misc;

namespace Solvimex.Display.TextScale.View;
public partial class CustomTextScaleView : UserControl
{
    public static PixelScaleTransformer pixelScaleTransformer;
    public CustomTextScaleView()
    {
        InitializeComponent();
        this.Loaded += CustomTextSizeView_Loaded;
    }

    private void CustomTextSizeView_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
        pixelScaleTransformer = new PixelScaleTransformer((System.Windows.Media.Visual)this);
    }
}
public partial class CustomTextScaleView : UserControl, IComponentConnector
{
    internal WindowSampleControl winsample;

    internal Button LargerButton;

    internal Button SmallerButton;

    internal Slider innerSlider;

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
        System.Uri resourceLocater = new("/Solvimex.Display.TextScale;component/view/customtextscaleview.xaml", System.UriKind.Relative);
        System.Windows.Application.LoadComponent(this, resourceLocater);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
    {
        return System.Delegate.CreateDelegate(delegateType, this, handler);
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                winsample = (WindowSampleControl)target;
                break;
            case 2:
                LargerButton = (Button)target;
                break;
            case 3:
                SmallerButton = (Button)target;
                break;
            case 4:
                innerSlider = (Slider)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
