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
