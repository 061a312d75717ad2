/*
 * The template of a split profile: Custom regions that the user edits on screen, or one of the
 * fixed two-area layouts (a square 12:9 or a wide view on the left or the right).
 */
namespace Solvimex.Display.SplitScreen.DataType
{
    /// <summary>
    /// 分割テンプレートの種類
    /// </summary>
    public enum SplitScreenType
    {
        Custom,
        SquareSplitViewLeft,
        SquareSplitViewRight,
        WideSplitViewLeft,
        WideSplitViewRight,
    }
}
