/*
 * The settings a commit starts from, kept by TextScaleModel to tell whether the page is modified:
 * the chosen (virtual) and the running (real) scale in percent, the mouse-speed adjustment and the
 * one-scale-for-all-displays switch.
 */
namespace Solvimex.Display.TextScale.Model;
public class TextScaleSettingItem
{
    public int VirtualDPI { get; private set; }
    public int RealDPI { get; private set; }
    public bool IsAdjustMouseSpeed { get; private set; }
    public bool IsScaleAllDisplay { get; private set; }

    public TextScaleSettingItem(int virtualScale, int realScale, bool adjustMouse, bool scaleAll)
    {
        VirtualDPI = virtualScale;
        RealDPI = realScale;
        IsAdjustMouseSpeed = adjustMouse;
        IsScaleAllDisplay = scaleAll;
    }
}
