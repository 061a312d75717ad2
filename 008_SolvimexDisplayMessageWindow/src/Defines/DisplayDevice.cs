/*
 * The connector kinds that the shared-port warning names. ConfigurationNotify maps the BIOS's
 * OutputTechnology values onto these, and the warning dialog shows one caption per kind.
 */
namespace Solvimex.Display.MessageWindow.Defines
{
	/// <summary>
	/// 映像出力ポートの種類
	/// </summary>
	public enum DisplayDevice
	{
		INTERNALLCD,
		ANALOGRGB,
		DVI,
		HDMI,
		DISPLAYPORT,
	}
}
