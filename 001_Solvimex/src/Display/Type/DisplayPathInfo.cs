using System;


namespace Solvimex.Display.Type
{
	/// <summary>
	/// Helper Class to Convert from Enum to String
	/// </summary>
	public class OutputType
	{
		/// <summary>
		/// Convert OutputTechnology to String
		/// </summary>
		/// <param name="t">OutputTechnology</param>
		/// <returns>String value</returns>
		public static string GetOutputTypeString(OutputTechnology t)
		{
            // Both DisplayPort kinds map to the same text, so the returned string cannot tell
            // embedded from external. Any value not listed here falls through and gets an empty
            // string.
            switch (t)
            {
                case OutputTechnology.Unknown: { return "UNKNOWN"; } break;
                case OutputTechnology.INTERNAL: { return "LCD"; } break;
                case OutputTechnology.HD15: { return "RGB"; } break;
                case OutputTechnology.SVIDEO: { return "SVIDEO"; } break;
                case OutputTechnology.COMPOSITE_VIDEO: { return "COMPOSITE_VIDEO"; } break;
                case OutputTechnology.COMPONENT_VIDEO: { return "COMPONENT_VIDEO"; } break;
                case OutputTechnology.DVI: { return "DVI"; } break;
                case OutputTechnology.HDMI: { return "HDMI"; } break;
                case OutputTechnology.LVDS: { return "LVDS"; } break;
                case OutputTechnology.D_JPN: { return "D_JPN"; } break;
                case OutputTechnology.SDI: { return "SDI"; } break;
                case OutputTechnology.DISPLAYPORT_EXTERNAL: { return "DisplayPort"; } break;
                case OutputTechnology.DISPLAYPORT_EMBEDDED: { return "DisplayPort"; } break;
                case OutputTechnology.UDI_EXTERNAL: { return "UDI_EXTERNAL"; } break;
                case OutputTechnology.UDI_EMBEDDED: { return "UDI_EMBEDDED"; } break;
                case OutputTechnology.SDTVDONGLE: { return "SDTVDONGLE"; } break;
            }
			// Returned for values with no case above, so callers must accept an empty name.
			return "";
		}
		/// <summary>
		/// Convert Rotation Enum to String
		/// </summary>
		/// <param name="r">Rotalion Enum</param>
		/// <returns></returns>
		public static string GetRotationString(Rotation r)
		{
			// Only the four rotations below have text; any other value gives an empty string.
			switch(r)
			{
				case Rotation.Idintify: { return "IDENTITY"; } break;
				case Rotation.Rotate90: { return "ROTATE90"; } break;
				case Rotation.Rotate180: { return "ROTATE180"; } break;
				case Rotation.Rotate270: { return "ROTATE270"; } break;
			}
			return "";
		}

		/// <summary>
		/// Convert Coor Format Enum to String
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static string GetColorString(ColorFormat  c)
		{
			// Only these pixel formats have text; any other value gives an empty string.
			switch(c)
			{
				case ColorFormat.Unknown: { return "Unknown"; } break;
				case ColorFormat._8bpp: { return "8bpp"; } break;
				case ColorFormat._16bpp: { return "16bpp"; } break;
				case ColorFormat._24bpp: { return "24bpp"; } break;
				case ColorFormat._32bpp: { return "32bpp"; } break;
			}
			return "";
		}
		/// <summary>
		/// The text differs from the enum name in places: Extend becomes "Extend Desktop" and Third
		/// becomes "Twin". Any other value gives an empty string.
		/// </summary>
		public static string GetTopologyString(Topology id)
		{
			switch(id)
			{
				case Topology.Single: { return "Single"; } break;
				case Topology.External: { return "External"; } break;
				case Topology.Clone: { return "Clone"; } break;
				case Topology.Extend: { return "Extend Desktop"; } break;
				case Topology.Swap12: { return "Swap12"; } break;
                case Topology.Third: { return "Twin"; } break;
                case Topology.Zoom: { return "Zoom"; } break;
			}
			return "";
		}
	}




	/// <summary>
	/// POINTL -{position}
	/// </summary>
	public partial struct PointL
	{
		#region Fields 
		private readonly int x;
		private readonly int y;
		#endregion //Fields

		#region Properities

		/// <summary>
		/// X - position
		/// </summary>
		public int X { get { return x; } }

		/// <summary>
		/// Y - positon
		/// </summary>
		public int Y { get { return y; } }


		#endregion //Properities

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xx"></param>
		/// <param name="yy"></param>
		public PointL(int xx, int yy)
		{
			// Immutable after construction; a new point must be built to move it.
			this.x=xx; this.y=yy;
		}

		#region Operator overriding
		public override string ToString()
		{
			// Writes an offset string, e.g. (1920,0) gives "+1920+0". A negative value gives
			// "+-5", because the plus sign is always written.
			return string.Format("+{0}+{1}", X, Y);
		}
		#endregion //Operator overriding
	}

	/// <summary>
	/// Region(2d) - {x,y}
	/// </summary>
	public partial struct Region2D : IComparable 
	{
		#region Fields
		private readonly uint x;
		private readonly uint y;
		#endregion //Fields

		#region Properities
		/// <summary>
		/// X
		/// </summary>
		public uint X { get { return x; } }

		/// <summary>
		/// Y
		/// </summary>
		public uint Y { get { return y; } }

		#endregion //Properities

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public Region2D(uint xx, uint yy)
		{
			this.x=xx; 
			this.y=yy;
		}
		#region Operator overriding
		public override string ToString()
		{
			// Same "+x+y" form as PointL, e.g. (1920,1080) gives "+1920+1080".
			return string.Format("+{0}+{1}", X, Y);
		}
		#endregion //Operator overriding
	};


	/// <summary>
	/// RECTL - reclangle(left,right,top.bottom)
	/// </summary>
	public partial struct Rect
	{
		#region Fields
		private int left;
		private int right;
		private int top;
		private int bottom;
		/// <summary>
		/// Width and height are cached, not computed on read. Every setter below must refresh them,
		/// or Width, Height, MidX and MidY go stale.
		/// </summary>
		private int width;
		private int height;
		#endregion //Fields

		#region Methods
		private void calcWidth()
		{
			this.width=this.right - this.left;
		}
		private void calcHeight()
		{
			this.height=this.bottom - this.top;
		}
		#endregion //Methods

		#region Properities
		/// <summary>
		/// X position
		/// </summary>
		public int X
		{
			get
			{
				return this.left;
			}
			set
			{
				this.left=value;
				// Moving the left edge keeps Right fixed, so the width changes. For example, right
				// 110 with X set to 30 gives width 80.
				this.width=this.right - value;
			}
		}
		/// <summary>
		/// Calclate middle point of X
		/// </summary>
		public int MidX
		{
			get
			{
				// Uses integer division, so an odd width rounds toward zero. For example, left 10
				// with width 101 gives 60.
				return (width/2) + this.left;
			}
		}
		/// <summary>
		/// Left position
		/// </summary>
		public int Left
		{
			set
			{
				this.left=value;
				// Same as the X setter: Right stays put and the width absorbs the change.
				this.width=this.right - value;
			}
			get
			{
				return this.left;
			}
		}
		/// <summary>
		/// Right position
		/// </summary>
		public int Right
		{
			get
			{
				return this.right;
			}
			set
			{
				this.right=value;
				// Moving the right edge keeps Left fixed, so the width changes with it.
				this.width=value - this.left;
			}
		}
		/// <summary>
		/// Width size
		/// </summary>
		public int Width
		{
			get
			{
				return this.width;
			}
		}
		/// <summary>
		/// Y position
		/// </summary>
		public int Y
		{
			set
			{
				this.top=value;
				// Moving the top edge keeps Bottom fixed, so the height changes.
				this.height=this.bottom - value;
			}
			get
			{
				return this.top;
			}
		}
		/// <summary>
		/// Calclate middle point of Y
		/// </summary>
		public int MidY
		{
			get
			{
				// Integer division, e.g. top 20 with height 51 gives 45.
				return (this.height/2) + this.top;
			}
		}
		/// <summary>
		/// Top position
		/// </summary>
		public int Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top=value;
				this.height=this.bottom - value;
			}
		}
		/// <summary>
		/// Bottom position
		/// </summary>
		public int Bottom
		{
			get
			{
				return this.bottom;
			}
			set
			{
				this.bottom=value;
				// Moving the bottom edge keeps Top fixed, so the height changes with it.
				this.height=value - this.top;
			}
		}
		/// <summary>
		/// Height size
		/// </summary>
		public int Height
		{
			get
			{
				return this.height;
			}
		}
		#endregion //Properities

		/// <summary>
		/// Constructor(x,y and w and h)
		/// </summary>
		/// <param name="x">position/x</param>
		/// <param name="y">position/y</param>
		/// <param name="width">Width size</param>
		/// <param name="height">Height size</param>
		public Rect(int xx, int yy, int width, int height)
		{
			this.left=xx;
			this.top=yy;
			this.right=xx + width;
			this.bottom=yy + height;
			this.width=this.right - this.left;
			this.height=this.bottom - this.top;
		}

		#region Operator overriding
		#endregion //Operator overriding
	}
	/// <summary>
	/// LUID - adapter id
	/// </summary>
	public partial struct Luid
	{
		#region Fields
		private readonly uint highPart;
		private readonly int lowPart;
		#endregion //Fields

		#region Properities
		/// <summary>
		/// HighPart
		/// </summary>
		public uint HighPart { get { return highPart; } }

		/// <summary>
		/// LowPart
		/// </summary>
		public int LowPart { get { return lowPart; } }
		#endregion //Properities


		/// <summary>
		/// Consturctor
		/// </summary>
		/// <param name="h">High part</param>
		/// <param name="l">Low part</param>
		public Luid(uint h, int l)
		{
			this.highPart=h;
			this.lowPart=l;
		}

		#region Operator overriding
		public override string ToString()
		{
			// Both parts are printed in hex. A negative low part shows its two's-complement bits,
			// e.g. -1 gives "FFFFFFFF".
			return string.Format("{0},{1}",HighPart.ToString("X"), LowPart.ToString("X"));
		}
		#endregion //Operator overriding
	}
	/// <summary>
	/// DISPLAYCONFIG_RATIONAL - return fractional value
	/// </summary>
	public partial struct Rational
	{
		#region Fields
		private readonly uint numerator;
		private readonly uint denominator;
		#endregion //Fields

		#region Properities
		/// <summary>
		/// Numerator
		/// </summary>
		public uint Numerator { get { return numerator; } }

		/// <summary>
		/// Denominator
		/// </summary>
		public uint Denominator { get { return denominator; } }
		#endregion //Properities

		/// <summary>
		/// Constructor(float)
		/// </summary>
		/// <param name="v">value</param>
		public Rational(float v)
		{
			double dd;
			// The value is scaled by a denominator found through repeated reciprocals of the
			// fractional part. For example, 2.5 gives denominator 2 and numerator 5.
			float	d = GetDenominator(v);
			dd = (float)d;
			this.numerator = (uint)Math.Round(v * dd);
			this.denominator = (uint)Math.Round(dd);
		}

		/// <summary>
		/// Constructor(double)
		/// </summary>
		/// <param name="v">value</param>
		public Rational(double v)
		{
			double 	d;
			// Fractional part of the value. Below 1e-5 it counts as an integer, so the denominator
			// is 1.
			double 	m = v - (int)v;
			if(Math.Abs(m) < 0.00001)
			{
				//fraction is zero
				d = 1.0;
			}
			else
			{
				double	n = 1.0 / m;
				// The recursion multiplies successive reciprocals of the fractional parts. For
				// example, 1.25 has fraction 0.25, its reciprocal 4 is whole, so d = 1 * 4 and the
				// result is 5/4.
				d = GetDenominator(n) * n;
			}
			// Both parts are rounded to whole numbers, so values the 1e-5 tolerance cannot resolve
			// come out approximate.
			this.numerator = (uint)Math.Round(d * v);
			this.denominator = (uint)Math.Round(d);
		}

		/// <summary>
		/// Constructor(integer)
		/// </summary>
		/// <param name="n">numerator value</param>
		/// <param name="d">denominator value</param>
		public Rational(uint n, uint d)
		{
			this.numerator=n;
			this.denominator=d;
		}

		/// <summary>
		/// Get denominator value(float)
		/// </summary>
		/// <param name="v">Value</param>
		/// <returns></returns>
		public static float GetDenominator(float v)
		{
			// Recursion stops once the fractional part is within 1e-5 of zero. The depth grows
			// with how far the value is from a short fraction.
			double 	m = v - (int)v;
			if(Math.Abs(m) < 0.00001)
			{
				//fraction is zero
				return 1;
			}
			// The float reciprocal loses precision faster than the double overload, so the two can
			// return different denominators for the same input.
			float	n = (float)(1.0 / m);
			double 	d = (double)GetDenominator(n) * n;
			return (float)d;
		}
		/// <summary>
		/// Get denurit value(double)
		/// </summary>
		/// <param name="v">Value</param>
		/// <returns></returns>
		public static double GetDenominator(double v)
		{
			// Same algorithm in double precision. For 2.5 it returns 2, and for a whole number it
			// returns 1.
			double 	m = v - (int)v;
			if(Math.Abs(m) < 0.00001)
			{
				//fraction is zero
				return 1.0;
			}
			double	n = 1.0 / m;
			return GetDenominator(n) * n;
		}
		#region Operator overriding

		#endregion //Operator overriding

		/// <summary>
		/// Get value: float
		/// </summary>
		public float RefreshRateF 
		{
			get
			{
				uint d = this.denominator;
				// A zero denominator (e.g. a default-constructed value) reads as 0 instead of
				// dividing by zero.
				if (d == 0)  return  (float)0.0;
				return ((float)((float)this.numerator)/((float)d));
			}
		}
		/// <summary>
		/// Get value: double
		/// </summary>
		public double RefreshRate 
		{
			get
			{
				uint d = this.denominator;
				// A zero denominator reads as 0.
				if (d == 0)  return  (double)0.0;
				else 		return  ((double)((double)this.numerator)/((double)d));
			}
		}
		/// <summary>
		/// Get value: rounded value
		/// </summary>
		public uint RefreshRateRounded
		{
			get
			{
				uint d = this.denominator;
				double rate;
				if (d == 0)  rate = (double)0.0;
				else 		 rate = (double)((double)this.numerator/(double)d);
				// Rounds half away from zero, e.g. 60000/1001 (about 59.94) gives 60, and 59.5
				// also gives 60.
				return ((uint)Math.Round(rate, 0, MidpointRounding.AwayFromZero));
			}
		}
		/// <summary>
		/// Override toString
		/// </summary>
		/// <returns>value</returns>
		public override string ToString()
		{
			uint d=denominator;
			if (d==0)
			{
				uint nd=numerator;
				// A zero denominator prints a dash instead of an integer part, e.g. "-,(60/0)".
				return string.Format("-,({0}/{1})", nd, 0);
			}
			else
			{
				uint n,div,d2;
				n=numerator;
				d2=d;
				div=d;
				// The leading number is integer division and truncates, e.g. 60000/1001 prints
				// "59,(60000/1001)".
				return string.Format("{0},({1}/{2})",(n/div), n, d2 );
			}
		}
	}
	/// <summary>
	/// DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS - infromation about a target
	/// </summary>
	public partial struct TargetDeviceName
	{
		#region Fields
		private readonly OutputTechnology outputType;
		private readonly uint edidManufactureId;
		private readonly uint edidProductCodeId;
		private readonly string monitorFriendlyDeviceName; //READONLY - Monitor name
		private readonly string monitorDevicePath;
		#endregion //Fields
		#region Properities
		/// <summary>
		/// Output connect type
		/// </summary>
		public OutputTechnology OutputType  { get { return outputType; } }

		/// <summary>
		/// EDID id value
		/// </summary>
		public uint EdidManufactureId { get { return this.edidManufactureId; } }

		/// <summary>
		/// EDID product code id value
		/// </summary>
		public uint EdidProductCodeId { get { return this.edidProductCodeId; } }

		/// <summary>
		/// Monitor device name
		/// </summary>
		public string MonitorFriendlyDeviceName 
		{ 
			get 
			{ 
				// A null name, including one left by the default struct value, reads as an empty
				// string, so callers never receive null.
				return (this.monitorFriendlyDeviceName == null) ? "" 
					: string.Copy(this.monitorFriendlyDeviceName);
			} 
		}
		/// <summary>
		/// Monitor device path
		/// </summary>
		public string MonitorDevicePath
		{
			get
			{
				// A null path reads as an empty string.
				return (this.monitorDevicePath == null) ? "" 
					: string.Copy(this.monitorDevicePath);
			}
		}
		#endregion //Properities

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="outputtype">Output connect type</param>
		/// <param name="edidmanid">Edid manufacture id</param>
		/// <param name="edidproid">Edid product id</param>
		/// <param name="monfriendname">Monitor device friendly name</param>
		/// <param name="mondevpath">Monitor device path</param>
		public TargetDeviceName( OutputTechnology outputtype, uint edidmanid, uint edidproid, 
						string monfriendname, string mondevpath) : this()
		{
			this.outputType = outputtype;
			this.edidManufactureId = edidmanid;
			this.edidProductCodeId = edidproid;
			if(monfriendname != null)
				this.monitorFriendlyDeviceName = string.Copy(monfriendname);
			if(mondevpath != null)
				this.monitorDevicePath = string.Copy(mondevpath);
		}
		#region Operator overriding

		/// <summary>
		/// Not equal operator
		/// </summary>
		/// <param name="a">left value</param>
		/// <param name="b">right value</param>
		/// <returns></returns>
		public static bool operator !=(TargetDeviceName a, TargetDeviceName b)
		{
			return !(a==b);
		}
		#endregion //Operator overriding
		/// <summary>
		/// Override toString
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Manufacturer and product codes are printed in hex. The friendly name and device path
			// are not part of the text.
			return string.Format("{0}:EDID={1}:{2}",Type.OutputType.GetOutputTypeString(this.outputType), 
					this.edidManufactureId.ToString("X") , this.edidProductCodeId.ToString("X") );
		}
	}

	/// <summary>
	/// DISPLAYCONFIG_SOURCE_MODE - information about source
	/// </summary>
	public partial struct  SourceModeInfo
	{
		#region Fields
		private uint width;
		private uint height;
		private  ColorFormat  pixelFormat;
		private PointL position;
		private PointL grid;
		#endregion //Fields
		#region Properities
		/// <summary>
		/// Width
		/// </summary>
		public uint Width { get { return  this.width; } set { this.width = value; } }

		/// <summary>
		/// Height
		/// </summary>
		public uint Height { get { return this.height; } set { this.height = value; } }

		/// <summary>
		/// Pixel format
		/// </summary>
		public  ColorFormat  PixelFormat { get { return this.pixelFormat; } set { this.pixelFormat = value; } }

		/// <summary>
		/// Position info
		/// </summary>
		public PointL Position { get { return this.position; } set { this.position = value; } }

		/// <summary>
		/// Grid info
		/// </summary>
		public PointL Grid 
		{ 
			get 
			{ 
				return this.grid; 
			} 
			set 
			{ 
				this.grid = value; 
			} 
		}

		#endregion //Properities
		/// <summary>
		/// Constructor(w、h、pixelformat、position、grid)
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		/// <param name="pixelformat">Pixel format</param>
		/// <param name="position">Position</param>
		/// <param name="grid">Grid</param>
		public SourceModeInfo(uint w, uint h,  ColorFormat c,  PointL p, PointL g)
		{
			this.width = w;
			this.height = h;
			this.pixelFormat = c;
			this.position = p;
			this.grid = g;
		}
		/// <summary>
		/// Constructor(w、h、pixelformat、position)
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		/// <param name="pixelformat">Pixel format</param>
		/// <param name="position">Position</param>
		public SourceModeInfo(uint w, uint h, ColorFormat  c,  PointL p)
		{
			this.width = w;
			this.height = h;
			this.pixelFormat = c;
			this.position = p;
			// Without a grid argument, the grid defaults to the origin.
			this.grid = new PointL(0,0);
		}
		#region Operator overriding
		/// <summary>
		/// Not equal
		/// </summary>
		/// <param name="a">left</param>
		/// <param name="b">right</param>
		/// <returns></returns>
		public static bool operator !=(SourceModeInfo a, SourceModeInfo b)
		{
			return !(a==b);
		}
		#endregion //Operator overriding
		/// <summary>
		/// Get color name
		/// </summary>
		public string ColorName 
		{ 
			get
			{
				return OutputType.GetColorString(this.pixelFormat);
			}
		}

		/// <summary>
		/// Override toString
		/// </summary>
		/// <returns>Value</returns>
		public override string ToString()
		{
			// The position text is appended directly, e.g. "(1920x1080x32bpp+0+0)".
			return string.Format("({0}x{1}x{2}{3})", width, height, 
				OutputType.GetColorString(this.pixelFormat), this.position.ToString());
		}
	}
	/// <summary>
	/// DISPLAYCONFIG_TARGET_MODE - infromation about target
	/// </summary>
	public struct TargetModeInfo
	{
		#region Fields
		private long pixelRate;
		private Rational hsyncFreq;
		private Rational vsyncFreq;
		private Region2D activeSize;
		private Region2D totalSize;
		private uint videoStandard;
		private ScanlineOrdering scanLineOrdering;
		private Int32 rGamma; 
		private Int32 bGamma;
		private Int32 gGamma;
		private Int32 minContrast;
		private Int32 maxContrast;
		private Int32 rContrast;
		private Int32 bContrast;
		private Int32 gContrast;
		private Int32 minBrightness;
		private Int32 maxBrightness;
		private Int32 rBrightness;
		private Int32 bBrightness;
		private Int32 gBrightness;
		public GammaArray GammaTable;
		private bool isUseGammaTable;
		#endregion //Fields
		#region Properities
		/// <summary>
		/// Pixel rate
		/// </summary>
		public long PixelRate { get { return this.pixelRate; } set { this.pixelRate = value; } }

		/// <summary>
		/// Horizontal sync freequence
		/// </summary>
		public Rational hSyncFreq { get { return this.hsyncFreq; } set { this.hsyncFreq = value; } }

		/// <summary>
		/// Vertical sync freequence
		/// </summary>
		public Rational vSyncFreq { get { return this.vsyncFreq; } set { this.vsyncFreq = value; } }

		/// <summary>
		/// Size info
		/// </summary>
		public Region2D ActiveSize { get { return this.activeSize; } set { this.activeSize = value; } }

		/// <summary>
		/// Total info
		/// </summary>
		public Region2D TotalSize { get { return this.totalSize; } set { this.totalSize = value; } }

		/// <summary>
		/// Video standard
		/// </summary>
		public uint VideoStandard { get { return this.videoStandard; } set { this.videoStandard = value; } }

		/// <summary>
		/// Scanline ordering
		/// </summary>
		public ScanlineOrdering ScanLineOrdering { get { return this.scanLineOrdering; } set { this.scanLineOrdering = value; } }

		/// <summary>
		/// Red gamma
		/// </summary>
		public Int32 RedGamma { get { return this.rGamma; } set { this.rGamma = value; } }
	
		/// <summary>
		/// Blue gamma
		/// </summary>
		public Int32 BlueGamma { get { return this.bGamma; } set { this.bGamma = value; } }
	
		/// <summary>
		/// Green gamma
		/// </summary>
		public Int32 GreenGamma { get { return this.gGamma; } set { this.gGamma = value; } }
	
		/// <summary>
		/// Min contrast
		/// </summary>
		public Int32 MinContrast { get { return this.minContrast; } set { this.minContrast = value; } }
	
		/// <summary>
		/// Max contrast
		/// </summary>
		public Int32 MaxContrast { get { return this.maxContrast; } set { this.maxContrast = value; } }
	
		/// <summary>
		/// Red ontreast
		/// </summary>
		public Int32 RedContrast { get { return this.rContrast; } set { this.rContrast = value; } }
	
		/// <summary>
		/// Blue contrast
		/// </summary>
		public Int32 BlueContrast { get { return this.bContrast; } set { this.bContrast = value; } }
	
		/// <summary>
		/// Green contrast
		/// </summary>
		public Int32 GreenContrast { get { return this.gContrast; } set { this.gContrast = value; } }
	
		/// <summary>
		/// Min brightness
		/// </summary>
		public Int32 MinBrightness { get { return this.minBrightness; } set { this.minBrightness = value; } }
	
		/// <summary>
		/// Max brightness
		/// </summary>
		public Int32 MaxBrightness { get { return this.maxBrightness; } set { this.maxBrightness = value; } }
	
		/// <summary>
		/// Red brightbess
		/// </summary>
		public Int32 RedBrightness { get { return this.rBrightness; } set { this.rBrightness = value; } }
	
		/// <summary>
		/// Blue brightness
		/// </summary>
		public Int32 BlueBrightness { get { return this.bBrightness; } set { this.bBrightness = value; } }
	
		/// <summary>
		/// Green brightness
		/// </summary>
		public Int32 GreenBrightness { get { return this.gBrightness; } set { this.gBrightness = value; } }
	
		/// <summary>
		/// Is us gamma table
		/// </summary>
		public bool IsUseGammaTable { get { return this.isUseGammaTable; } set { this.isUseGammaTable = value; } }

		#endregion //Properities
		/// <summary>
		/// Constructor(7 param)
		/// </summary>
		/// <param name="pr">PixelRaye</param>
		/// <param name="hsync">HorizontalSync freq</param>
		/// <param name="vsync">VerticalSync freq</param>
		/// <param name="active">ActiveSize</param>
		/// <param name="total">TotalSize</param>
		/// <param name="vs">Video Standard</param>
		/// <param name="slo">Scan line Ordering</param>
		public TargetModeInfo(long pr, Rational hsync, Rational vsync, Region2D active,
		Region2D total, uint vs,  ScanlineOrdering slo) : this()
		{
			this.pixelRate = pr;
			this.hsyncFreq = hsync;
			this.vsyncFreq = vsync;
			this.activeSize = active;
			this.totalSize = total;
			this.videoStandard = vs;
			this.scanLineOrdering = slo;
		}
	}
	/// <summary>
	/// DISPLAYCONFIG_PATH_INFO - path infromation struct
	/// </summary>
	public struct DisplayPathInfo
	{
		#region Fields
		private string adapterDevicePath;
		private OutputTechnology outputConnector;
		private OutputTechnology outputConnectorAlias;
		private bool				isUseOutputConnectorAlias; 
		private string 	outputConnectorDisplayName;
		private Rotation	    rotation;
		private ScalingType     scaling;
		private ScanlineOrdering ScanLineOrd;
		private Rational 	refeshRate;
		private uint		srcID;
		private uint		tgtID;
		private bool 		isTargetAvailable;
		#endregion //Fields
		#region Properities
		/// <summary>
		/// Source property
		/// </summary>
		public  SourceModeInfo	SourceMode;

		/// <summary>
		/// Target property
		/// </summary>
		public  TargetModeInfo	TargetMode;

		/// <summary>
		/// target device info
		/// </summary>
		public  TargetDeviceName  TargetDevice;

		/// <summary>
		/// clear reference
		/// </summary>
		public void ClearReference()
		{

			// Resets only the two string fields to empty. SourceMode, TargetMode, TargetDevice and
			// all other values are left as they are.
			string	tmpdname = string.Empty;
			this.outputConnectorDisplayName = tmpdname;
			this.adapterDevicePath = string.Empty; 

		}
		/// <summary>
		/// Ouput connection
		/// </summary>
		public OutputTechnology OutputConnector  { get { return this.outputConnector; } set { this.outputConnector = value; } }

		/// <summary>
		/// Output connector alias
		/// </summary>
		public OutputTechnology OutputConnectorAlias { get { return this.outputConnectorAlias; } set { this.outputConnectorAlias = value; } }

		/// <summary>
		/// Is use output connector alias
		/// </summary>
		public bool IsUseOutputConnectorAlias { get { return this.isUseOutputConnectorAlias; } set { this.isUseOutputConnectorAlias = value; } }

		/// <summary>
		/// Output connector display name
		/// </summary>
		public string OutputConnectorDisplayName { get { return  this.outputConnectorDisplayName; } set { this.outputConnectorDisplayName = value; } }

		/// <summary>
		/// Rotation
		/// </summary>
		public  Rotation Rotation
		{ get { return  this.rotation; } set { this.rotation = value; } }

		/// <summary>
		/// Scaling
		/// </summary>
		public  ScalingType Scaling { get { return  this.scaling; } set { this.scaling = value; } }

		/// <summary>
		/// Scan line order
		/// </summary>
		public  ScanlineOrdering ScanLineOrdering { get { return this.ScanLineOrd; } set { this.ScanLineOrd = value; } }

		/// <summary>
		/// Refresh rate
		/// </summary>
		public Rational RefreshRate { get { return this.refeshRate; } set { this.refeshRate = value; } }

		/// <summary>
		/// Source ID
		/// </summary>
		public uint SourceID { get { return this.srcID; } set { this.srcID = value; } }

		/// <summary>
		/// Target ID
		/// </summary>
		public uint TargetID { get { return this.tgtID; } set { this.tgtID = value; } }

		/// <summary>
		/// Target available
		/// </summary>
		public bool IsTargetAvailable { get { return this.isTargetAvailable; } set { this.isTargetAvailable = value; } }

		/// <summary>
		/// Adapter device path
		/// </summary>
		public string AdapterDevicePath 
		{ 
			get { return this.adapterDevicePath == null ? "" : string.Copy(this.adapterDevicePath); } 
			set 
			{ 
				if (value != null)
				{
					// A null value is ignored and the previous path is kept, so this setter cannot
					// clear the path; ClearReference can.
					this.adapterDevicePath = string.Empty;
					this.adapterDevicePath = string.Copy(value);
				}
			} 
		}
		#endregion //Properities
		/// <summary>
		/// Monitor device name
		/// </summary>
		public string OutputConnectorName 
		{
			get 
			{
				// Precedence is: a non-empty display name wins, then the alias when
				// IsUseOutputConnectorAlias is set, else the connector.
				if(this.outputConnectorDisplayName != null && this.outputConnectorDisplayName.Length > 0)
					return this.outputConnectorDisplayName;

				OutputTechnology   	tmpType;
				if(this.isUseOutputConnectorAlias)
					tmpType = this.outputConnectorAlias;
				else
 					tmpType = this.outputConnector;
 				return OutputType.GetOutputTypeString(tmpType);
			}
		}
		/// <summary>
		/// Get output connector
		/// </summary>
		/// <returns>Output connector</returns>
		public OutputTechnology GetOutputConnector()
		{
			// Same alias choice as OutputConnectorName, but it ignores the display name.
			OutputTechnology	tmpType;
			if(this.isUseOutputConnectorAlias)
				tmpType = this.outputConnectorAlias;
			else
 				tmpType = this.outputConnector;
			return tmpType;
		}

		/// <summary>
		/// Override ToString()
		/// </summary>
		/// <returns></returns>
		public override string  ToString()
		{
			// The source id is printed in decimal and the target id in hex. The connector text
			// comes from outputConnector, not the alias or the display name, so it can differ from
			// OutputConnectorName.
			return string.Format(" s={0:D} t={1:X} / {2} {3}", this.srcID, this.tgtID,
			Solvimex.Display.Type.OutputType.GetOutputTypeString(this.outputConnector), 
			OutputType.GetRotationString(this.rotation) );
			
		}
	}
}
