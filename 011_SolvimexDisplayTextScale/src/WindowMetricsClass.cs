/*
 * One text scale: the DPI it sets (VirtualDPI), the DPI the screen runs at now (RealDPI), and the
 * window metrics Windows uses at that scale (NONCLIENTMETRICS: border, scroll bar, caption and menu
 * sizes in pixels, fonts as LOGFONT heights), with the mouse speed that goes with it. It is kept as
 * ConfigData data sets: "OS.DPI" (row DPI), "OS.WindowMetrics" (one row per metric) and "OS.Mouse"
 * (MouseSpeed, IsAdjustMouseSpeed). Data holding only the DPI gets the metrics made for its scale.
 * The sizes the sample window is drawn with are in DIPs of the running screen, so that it shows
 * the chosen scale at its real size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using Solvimex.Utility.BaseType;
using Solvimex.Utility.Configuration;
using Solvimex.Utility.Misc;
using Solvimex.Display.TextScale.Properties;

namespace Solvimex.Display.TextScale;
public class WindowMetricsClass : ICloneable
{
    /// <summary>
    /// Windows の既定のメトリック (96 DPI = 100%)
    /// </summary>
    private static readonly Dictionary<string, int> DefaultMetrics = new Dictionary<string, int>
    {
        { "BorderWidth", 1 }, { "ScrollWidth", 17 }, { "ScrollHeight", 17 },
        { "CaptionWidth", 22 }, { "CaptionHeight", 22 }, { "MenuWidth", 19 }, { "MenuHeight", 19 },
        { "PaddedBorderWidth", 4 }, { "CaptionFont", -12 }, { "MenuFont", -12 }, { "MessageFont", -12 },
    };

    /// <summary>
    /// VirtualDPI でのメトリック (単位：ピクセル、フォントは LOGFONT の lfHeight)
    /// </summary>
    internal Dictionary<string, int> Metrics = new Dictionary<string, int>(DefaultMetrics);

    public TextSizeType TextSizeKind { get; set; }
    public DPIType VirtualDPI { get; set; }
    public DPIType RealDPI { get; set; }
    public int MouseSpeed { get; set; }
    public bool IsAdjustMouseSpeed { get; set; }

    public string Title
    {
        get { return Resources.ResourceManager.GetString("TextSize_" + TextSizeKind, Resources.Culture); }
    }

    public string Description
    {
        get { return string.Format(Resources.TextSize_Description, Title, VirtualDPI.Scale); }
    }

    public Point CaptionSize { get { return new Point(toDIP("CaptionWidth"), toDIP("CaptionHeight")); } }
    public Point MenuSize { get { return new Point(toDIP("MenuWidth"), toDIP("MenuHeight")); } }
    public Point ScrollSize { get { return new Point(toDIP("ScrollWidth"), toDIP("ScrollHeight")); } }
    public double BorderWidth { get { return toDIP("BorderWidth"); } }
    public double PaddedBorderWidth { get { return toDIP("PaddedBorderWidth"); } }
    public double CaptionFontSize { get { return toFontSize("CaptionFont"); } }
    public double MenuFontSize { get { return toFontSize("MenuFont"); } }
    public double ContentsFontSize { get { return toFontSize("MessageFont"); } }

    public WindowMetricsClass() : this(TextSizeType.None)
    {
    }

    public WindowMetricsClass(TextSizeType kind)
    {
        TextSizeKind = kind;
        int dpi, vscale;
        NativeMethods.GetCurrentDPI(out dpi, out vscale);
        RealDPI = new DPIType(dpi);
        VirtualDPI = new DPIType(96);
    }

    private double toDIP(string name)
    {
        return Metrics[name] * 96.0 / RealDPI.DPI;
    }

    private double toFontSize(string name)
    {
        return DPIType.ConvertToSimulateFontPointSize(DPIType.ConvertEMtoFontPointSize(Metrics[name], VirtualDPI), RealDPI, VirtualDPI);
    }

    /// <summary>
    /// 指定した倍率 (%) のメトリックを作る
    /// </summary>
    public void MakeCustomByScale(int scale)
    {
        VirtualDPI = DPIType.ByScale(scale);
        foreach (var item in DefaultMetrics)
        {
            Metrics[item.Key] = (int)Math.Round(item.Value * scale / 100.0, MidpointRounding.AwayFromZero);
        }
    }

    /// <summary>
    /// 設定データから読み込む (DPI がない場合は false)
    /// </summary>
    public bool Load(ConfigData cfg)
    {
        if (cfg == null || !cfg.Plugins.ContainsKey("OS.DPI"))
        {
            return false;
        }
        var values = new Dictionary<string, string>();
        foreach (DataSet ds in cfg.Plugins.Values)
        {
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    values[dt.TableName + "." + dr["Name"]] = (string)dr["Value"];
                }
            }
        }
        string dpi;
        if (!values.TryGetValue("DPI.DPI", out dpi))
        {
            return false;
        }
        var virtualDPI = new DPIType(int.Parse(dpi));
        MakeCustomByScale(virtualDPI.Scale);
        VirtualDPI = virtualDPI;
        foreach (var name in DefaultMetrics.Keys)
        {
            string value;
            if (values.TryGetValue("WindowMetrics." + name, out value))
            {
                Metrics[name] = int.Parse(value);
            }
        }
        string speed, adjust;
        if (values.TryGetValue("Mouse.MouseSpeed", out speed))
        {
            MouseSpeed = int.Parse(speed);
        }
        if (values.TryGetValue("Mouse.IsAdjustMouseSpeed", out adjust))
        {
            IsAdjustMouseSpeed = bool.Parse(adjust);
        }
        return true;
    }

    /// <summary>
    /// 設定ファイルから読み込む
    /// </summary>
    public bool LoadXML(string filename)
    {
        return Load(XMLSerializable<ConfigData>.LoadFromXMLFile(filename));
    }

    /// <summary>
    /// 設定データのデータセット (OS.DPI, OS.WindowMetrics, OS.Mouse)
    /// </summary>
    public IEnumerable<DataSet> GetDataSet()
    {
        var rows = new Dictionary<string, Dictionary<string, string>>
        {
            { "DPI", new Dictionary<string, string> { { "DPI", VirtualDPI.DPI.ToString() } } },
            { "WindowMetrics", new Dictionary<string, string>() },
            { "Mouse", new Dictionary<string, string> { { "MouseSpeed", MouseSpeed.ToString() }, { "IsAdjustMouseSpeed", IsAdjustMouseSpeed.ToString() } } },
        };
        foreach (var item in Metrics)
        {
            rows["WindowMetrics"].Add(item.Key, item.Value.ToString());
        }
        var list = new List<DataSet>();
        foreach (var table in rows)
        {
            var ds = new DataSet("OS." + table.Key);
            var dt = ConfigData.MakePluginTable(table.Key);
            foreach (var row in table.Value)
            {
                var dr = dt.NewRow();
                dr["Name"] = row.Key;
                dr["Value"] = row.Value;
                dt.Rows.Add(dr);
            }
            ds.Tables.Add(dt);
            list.Add(ds);
        }
        return list;
    }

    public object Clone()
    {
        var instance = (WindowMetricsClass)MemberwiseClone();
        instance.VirtualDPI = new DPIType(VirtualDPI.DPI);
        instance.RealDPI = new DPIType(RealDPI.DPI);
        instance.Metrics = new Dictionary<string, int>(Metrics);
        return instance;
    }
}
