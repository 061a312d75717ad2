/*
 * Fixed bound, default and step values for the gamma, brightness, contrast, hue and saturation
 * adjustments, which ColorData.FromColorParam passes on as value, default, min, max and step.
 */
namespace Solvimex.Display.Color.DataType
{
	public class ColorDefines
	{
		//	CMS_ADJ_GAMMA
		public const double GammaMax = ( double )5.0;
		public const double GammaDefault = ( double )1.0;
		public const double GammaMin = ( double )0.4;
		public const double GammaStep = ( double )0.1;
		// CMS_ADJ_BRIGHTNESS
		public const double BrightnessMax = ( double )100.0;
		public const double BrightnessDefault = ( double )0.0;
		/// <summary>
		/// Each default here lies inside its own range, so ColorData keeps it; brightness 0, for
		/// example, is between -60 and 100.
		/// </summary>
		public const double BrightnessMin = ( double )-60.0;
		public const double BrightnessStep = ( double )1.0;
		// CMS_ADJ_CONTRAST
		public const double ContrastMax = ( double )100.0;
		public const double ContrastDefault = ( double )50.0;
		public const double ContrastMin = ( double )40.0;
		public const double ContrastStep = ( double )1.0;
		// CMS_ADJ_HUE
		public const double HueMax = ( double )360.0;
		public const double HueDefault = ( double )0.0;
		public const double HueMin = ( double )0.0;
		public const double HueStep = ( double )1.0;
		// CMS_ADJ_SATURATION
		public const double SaturationMax = ( double )100.0;
		public const double SaturationDefault = ( double )0.0;
		public const double SaturationMin = ( double )-100.0;
		public const double SaturationStep = ( double )1.0;
	}
}
