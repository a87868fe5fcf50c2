/*
 * Static helpers that turn LV positions, sizes, orientation codes and angles into CS values; sizes
 * and locations both go through LvCoordToCs, which uses RoundDiv for integer rounding.
 */
using System;
using System.Drawing;
using Converter;

namespace LvConverter
{
	public class Geometry
	{
		public static Size ConvertSize( int x1, int y1, int x2, int y2 )
		{
			Size newSize = new Size
			{
				Width = LvCoordToCs( x2 - x1 ),
				Height = LvCoordToCs( y2 - y1 )
			};
			return newSize;
		}

		public static global::Converter.Location ConvertLocation( int x1, int y1 )
		{
			var location = new global::Converter.Location { AnchorPoint = global::Converter.Location.EnumAnchor.TopLeft, X = LvCoordToCs( x1 ), Y = LvCoordToCs( y1 ) };
			return location;
		}

		/// <summary>
		/// Scales by 254/100 with rounding, then multiplies by 10, so results are multiples of ten:
		/// 10 gives 2540/100 = 25 remainder 40, kept as 25, returned as 250.
		/// </summary>
		public static int LvCoordToCs( int val )
		{
			return ( int ) ( RoundDiv( val * 254, 100 ) * 10 );
		}

		public static int LvCoordInThousandthsToCs( int val )
		{
			return ( int ) ( RoundDiv( val * 254, 1000 ) * 10 );
		}

		/// <summary>
		/// Rounds the magnitude, then restores the sign, so exact halves go toward zero: 5/2 gives
		/// 2 because twice the remainder, 2, is not greater than 2.
		/// </summary>
		public static long RoundDiv( int iVal, uint iDiv )
		{
			if ( iVal == 0 )
				return 0;

			bool fNeg = false;
			if ( iVal < 0 )
			{
				fNeg = true;
				iVal = -iVal;
			}

			long iRet = iVal / iDiv;
			if ( iVal % iDiv * 2 > iDiv )
				++iRet;

			return iRet * ( fNeg ? -1 : 1 );
		}

		/// <summary>
		/// Maps orientation codes 0 to 3 to rotations in tenths of degrees; any other code throws.
		/// </summary>
		public static int LvOrientationToCSRotation( int orientation )
		{
			int ret = 0;
			switch ( orientation )
			{
				case 0:
					ret = 0;
					break;

				case 1:
					ret = 2700;
					break;

				case 2:
					ret = 900;
					break;

				case 3:
					ret = 1800;
					break;

				default:
					throw new Exception( "There is no such angle" );
			}
			return ret;
		}

		public static global::Converter.Location.EnumAnchor LvAnchrorPointToCSRotation( int orientation )
		{
			global::Converter.Location.EnumAnchor ret;
			switch ( orientation )
			{
				case 0:
					ret = global::Converter.Location.EnumAnchor.TopLeft;
					break;

				case 1:
					ret = global::Converter.Location.EnumAnchor.BottomLeft;
					break;

				case 2:
					ret = global::Converter.Location.EnumAnchor.TopRight;
					break;

				case 3:
					ret = global::Converter.Location.EnumAnchor.BottomRight;
					break;

				default:
					throw new Exception( "There is no such angle" );
			}
			return ret;
		}

		public static int LvAngleToCs( int angle )
		{
			return angle * 10;
		}
	}
}
