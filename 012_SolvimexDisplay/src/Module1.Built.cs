// Module1 のうち、ビルドされるコードが呼ぶメンバ (Module1.cs はビルド対象外)。
internal partial class Module1
{
    /// <summary>
    /// Adds region only when it fits within activesize on both axes and is not already listed, and
    /// returns whether it was added; for example, an activesize of 1920x1080 rejects 2560x1440.
    /// </summary>
    internal static bool TryAddRegion(
      Solvimex.Display.DataType.Region2D region,
      Solvimex.Display.DataType.Region2D activesize,
      ref System.Collections.Generic.List<Solvimex.Display.DataType.Region2D> lists)
    {
        if (activesize.X < region.X || activesize.Y < region.Y || lists.Contains(region))
        {
            return false;
        }
        lists.Add(region);
        return true;
    }

    /// <summary>
    /// Writes a single attribute with an empty namespace.
    /// </summary>
    internal static void WriteAttribute(System.Xml.XmlTextWriter writer, string name, string value)
    {
        writer.WriteStartAttribute(name, "");
        writer.WriteString(value);
        writer.WriteEndAttribute();
    }

    // Intel WA_0004 が機種の判定に使う値 (ネイティブ側のグローバル)。
    internal static int bcm;
    internal static int bcl;
}
