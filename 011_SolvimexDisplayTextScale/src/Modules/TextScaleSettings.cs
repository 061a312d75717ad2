/*
 * Applies a text scale given as ConfigData (the data sets of WindowMetricsClass) in three stages:
 * Stage1 sets the system DPI, which takes effect at the next sign-in; Stage2 sets the window
 * metrics (caption, menu, scroll bar, border sizes and fonts) at once; Stage3 sets the mouse
 * speed that goes with the scale. GetRequireStage tells from the data which stages it needs.
 */
using System.Runtime.InteropServices;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Configuration.OS;
using Solvimex.Utility.Misc;

namespace Solvimex.Display.TextScale.Modules;
public class TextScaleSettings
{
    /// <summary>
    /// 必要な適用ステージ: DPI が設定値と違えば Stage1、メトリックは Stage2、マウス速度を合わせるなら Stage3
    /// </summary>
    public ApplyStage GetRequireStage(ConfigData data)
    {
        var wm = new WindowMetricsClass();
        if (!wm.Load(data))
        {
            return ApplyStage.None;
        }
        var stage = ApplyStage.Stage2;
        if (ConfigurationDPI.GetDPIorNull() != wm.VirtualDPI.DPI)
        {
            stage |= ApplyStage.Stage1;
        }
        if (wm.IsAdjustMouseSpeed)
        {
            stage |= ApplyStage.Stage3;
        }
        return stage;
    }

    public bool DoConf(ConfigData data, ApplyStage stage)
    {
        var wm = new WindowMetricsClass();
        if (!wm.Load(data))
        {
            return false;
        }
        switch (stage)
        {
            case ApplyStage.Stage1:
                ConfigurationDPI.SetDPI(wm.VirtualDPI.DPI);
                return true;
            case ApplyStage.Stage2:
                return setWindowMetrics(wm);
            case ApplyStage.Stage3:
                return ConfigurationMouse.SetMouseSpeed(wm.MouseSpeed);
        }
        return false;
    }

    private bool setWindowMetrics(WindowMetricsClass wm)
    {
        var ncm = new NativeMethods.NONCLIENTMETRICS();
        ncm.cbSize = Marshal.SizeOf(typeof(NativeMethods.NONCLIENTMETRICS));
        if (!NativeMethods.SystemParametersInfo(NativeMethods.SPI.SPI_GETNONCLIENTMETRICS, ncm.cbSize, ref ncm, 0))
        {
            LogHelper.Write("Cannot get window metrics");
            return false;
        }
        ncm.iBorderWidth = wm.Metrics["BorderWidth"];
        ncm.iScrollWidth = wm.Metrics["ScrollWidth"];
        ncm.iScrollHeight = wm.Metrics["ScrollHeight"];
        ncm.iCaptionWidth = wm.Metrics["CaptionWidth"];
        ncm.iCaptionHeight = wm.Metrics["CaptionHeight"];
        ncm.iMenuWidth = wm.Metrics["MenuWidth"];
        ncm.iMenuHeight = wm.Metrics["MenuHeight"];
        ncm.iPaddedBorderWidth = wm.Metrics["PaddedBorderWidth"];
        ncm.lfCaptionFont.lfHeight = wm.Metrics["CaptionFont"];
        ncm.lfMenuFont.lfHeight = wm.Metrics["MenuFont"];
        ncm.lfMessageFont.lfHeight = wm.Metrics["MessageFont"];
        return NativeMethods.SystemParametersInfo(NativeMethods.SPI.SPI_SETNONCLIENTMETRICS, ncm.cbSize, ref ncm,
            NativeMethods.SPIF_UPDATEINIFILE | NativeMethods.SPIF_SENDCHANGE);
    }
}
