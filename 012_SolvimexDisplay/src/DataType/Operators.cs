using System;

namespace Solvimex.Display.DataType
{
	// 比較演算子 (partial struct の残り半分)。op_Inequality(ValueType, ValueType) 等は各 struct 側にある。
	public partial struct PointL
	{
		/// <summary>
		/// Operator overriding(equal)
		/// </summary>
		public static bool operator ==(PointL a, PointL b)
		{
			return a.X == b.X && a.Y == b.Y;
		}
		public static bool op_Equality(ValueType a, ValueType b)
		{
			return (a is PointL) && (b is PointL) && ((PointL)a == (PointL)b);
		}
		/// <summary>
		/// Operator overriding(not equal)
		/// </summary>
		/// <param name="a">left value</param>
		/// <param name="b">right value</param>
		/// <returns>True:not equal,False:equal</returns>
		public static bool operator !=(PointL a, PointL b)
		{
			return !(a==b);
		}
	}

	public partial struct Region2D
	{
		/// <summary>
		/// Operator overriding(equal)
		/// </summary>
		public static bool operator ==(Region2D a, Region2D b)
		{
			return a.X == b.X && a.Y == b.Y;
		}
		public static bool op_Equality(ValueType a, ValueType b)
		{
			return (a is Region2D) && (b is Region2D) && ((Region2D)a == (Region2D)b);
		}
		/// <summary>
		/// Operator overriding(not equal)
		/// </summary>
		/// <param name="a">Left value</param>
		/// <param name="b">Right value</param>
		/// <returns>True:not equal,False:equal</returns>
		public static bool operator !=(Region2D a, Region2D  b)
		{
			return !(a==b);
		}
		/// <summary>
		/// Operator overriding(greater than): X (幅) を先に、同じなら Y を比べる
		/// </summary>
		public static bool operator >(Region2D a, Region2D b)
		{
			return (a.X > b.X) || (a.X == b.X && a.Y > b.Y);
		}
		public static bool op_GreaterThan(ValueType a, ValueType b)
		{
			return (a is Region2D) && (b is Region2D) && ((Region2D)a > (Region2D)b);
		}
		/// <summary>
		/// Operator overriding(less than)
		/// </summary>
		/// <param name="a">Left value</param>
		/// <param name="b">Right value</param>
		/// <returns>True:less than,False:the others</returns>
		public static bool operator <(Region2D  a, Region2D  b)
		{
			// Defined as "not equal and not greater", so it relies on the == and > operators
			// declared in the other part of this partial struct staying consistent with each
			// other.
			return (a==b) ? false : !(a>b);
		}
		public int CompareTo(object obj)
		{
			Region2D other = (Region2D)obj;
			return (this == other) ? 0 : ((this > other) ? 1 : -1);
		}
	}

	public partial struct Rect
	{
		/// <summary>
		/// Operator overriding(equal)
		/// </summary>
		public static bool operator ==(Rect a, Rect b)
		{
			return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
		}
		public static bool op_Equality(ValueType a, ValueType b)
		{
			return (a is Rect) && (b is Rect) && ((Rect)a == (Rect)b);
		}
		/// <summary>
		/// Not equal
		/// </summary>
		/// <param name="a">left value</param>
		/// <param name="b">right value</param>
		/// <returns>True:not equal,False:equal</returns>
		public static bool operator !=(Rect a, Rect b)
		{
			return !(a==b);
		}
	}

	public partial struct Luid
	{
		/// <summary>
		/// Operator overriding(equal)
		/// </summary>
		public static bool operator ==(Luid a, Luid b)
		{
			return a.HighPart == b.HighPart && a.LowPart == b.LowPart;
		}
		public static bool op_Equality(ValueType a, ValueType b)
		{
			return (a is Luid) && (b is Luid) && ((Luid)a == (Luid)b);
		}
		/// <summary>
		/// Notequal
		/// </summary>
		/// <param name="a">left value</param>
		/// <param name="b">right value</param>
		/// <returns>True:not equal,False:equal</returns>
		public static bool operator !=(Luid a, Luid b)
		{
			return !(a==b);
		}
	}

	public partial struct Rational
	{
		/// <summary>
		/// Operator overriding(equal)
		/// </summary>
		public static bool operator ==(Rational a, Rational b)
		{
			return a.Numerator == b.Numerator && a.Denominator == b.Denominator;
		}
		public static bool op_Equality(ValueType a, ValueType b)
		{
			return (a is Rational) && (b is Rational) && ((Rational)a == (Rational)b);
		}
		/// <summary>
		/// Not equal operator
		/// </summary>
		/// <param name="a">left value</param>
		/// <param name="b">right value</param>
		/// <returns>value</returns>
		public static bool operator !=(Rational a, Rational b)
		{
			return !(a==b);
		}
	}
}
