/*
 * Defines display power state codes and two static mode values that the static constructor sets
 * once.
 */
namespace Solvimex.BIOS
{
	internal class CXType
	{
		public enum DisplayPowerState
		{
			DP	= 0x04,
			RGB	= 0x02,
			LCD	= 0x01,
			GPU	= 0x00,
			HDMI = 0x03
		};

		public static uint GetDisplayDeviceMode;
		public static uint SetDisplayModeStatus;

		static CXType()
		{
			SetDisplayModeStatus = 0;
			GetDisplayDeviceMode = 3;
		}
	}

}
