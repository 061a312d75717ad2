/*
 * The text size choices of the page. The order is the display order: the model keeps its presets in
 * a SortedDictionary keyed by this type. None means nothing is chosen yet.
 */
namespace Solvimex.Display.TextScale;
public enum TextSizeType
{
    None,
    Native,
    Normal,
    Small,
    Large,
    Custom,
}
