using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Converter; using String = System.String;

namespace LvConverter
{
	public class FontConversion
	{
		#region Properties

		/// <summary>
		/// Properties are filled by the caller before ConvertFont; XFactor and YFactor start at 1
		/// and TTFWidthPercent at 100 in the constructor.
		/// </summary>
		public string DlFontName { get; set; }
		public short FontHeight { get; set; }
		public short FontWidth { get; set; }
		public short DlFontStyle { get; set; }
		public int FontChoice { get; set; }
		public short DlFontPtSize { get; set; }
		public float DlFontPtSizeCorrected { get; set; }
		public int XFactor { get; set; }
		public int YFactor { get; set; }
		public int Rotation { get; set; }
		public int TTFWidthPercent { get; set; }
		public string Text { get; set; }

		/// <summary>
		/// Horizontal scale as a percentage of vertical scale, e.g. XFactor 2 and YFactor 1 give
		/// 200; integer division truncates, so 1 and 3 give 33. A zero YFactor yields 100 instead
		/// of dividing by zero.
		/// </summary>
		public int WidthRatio
		{
			get
			{
				if ( YFactor == 0 )
				{
					return 100;
				}
				return 100 * XFactor / YFactor;
			}
		}

		/// <summary>
		/// Native printers take FontHeight as already final; every other printer type multiplies it
		/// by the magnification factor.
		/// </summary>
		public int FontActualHeight
		{
			get
			{
				if ( Context.PrinterConverter.LvPrinterType == LvPrinterType.Native )
				{
					return FontHeight;
				}
				return FontHeight * YFactor;
			}
		}

		public int FontActualWidth
		{
			get
			{
				if ( Context.PrinterConverter.LvPrinterType == LvPrinterType.Native )
				{
					return FontWidth;
				}
				return FontWidth * XFactor;
			}
		}

		public int PosiXAdjust { get; set; }
		public int PosiYAdjust { get; set; }

		public ConversionContext Context
		{
			get { return context; }
		}

		#endregion

		#region Auxiliary

		/// <summary>
		/// Built once from the machine's FontSubstitutes registry key and cached for the process,
		/// so registry changes made later are not seen. Keys are lower-cased and cut at the first
		/// comma, so "Name,0" and "Name" share one entry and the last one read wins. A missing key
		/// leaves the cache empty for good.
		/// </summary>
		public static Dictionary<string, string> FontSubstitutes
		{

			get
			{
				if ( fontSubstitutes == null )
				{
					fontSubstitutes = new Dictionary<string, string>();

					using ( RegistryKey regKey = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontSubstitutes" ) )
					{
						if ( regKey == null )
							return fontSubstitutes;

						string[] names = regKey.GetValueNames();
						foreach ( string s in names )
						{
							string val = regKey.GetValue( s ).ToString();
							if ( !string.IsNullOrEmpty( val ) )
							{
								string keyVal = s;
								int pos;
								if ( ( pos = keyVal.IndexOf( ',' ) ) > 0 )
								{
									keyVal = keyVal.Substring( 0, pos );
								}
								fontSubstitutes[ keyVal.ToLower() ] = val;
							}
						}
					}
				}
				return fontSubstitutes;
			}

		}

		/// <summary>
		/// Case-insensitive because the cache keys are lower-cased.
		/// </summary>
		public static bool IsFontSubstitute( string fontName )
		{
			return FontSubstitutes.ContainsKey( fontName.ToLower() );
		}

		#region GetAverageCharacterWidth

		/// <summary>
		/// Retrieves the average width of characters in the font of the specified <see cref="Graphics" />.
		/// </summary>
		/// <remarks>
		///  <para>Retrieves in inputStr the characters to use in calculating the average width. If this is null or empty, the characters
		///  of <see cref="MeasuringString" /> are used. Otherwise all characters from the lowest to the highest character code
		///  found in inputStr are measured.</para>
		/// </remarks>
		/// <param name="inputStr">if is not specified all the features of chars in the specific range are
		/// calculated, else only required.</param>
		/// <param name="graphics">This argument contains object of  <see cref="Graphics" />.</param>
		/// <param name="font">The font whose characters are measured.</param>
		/// <returns>Returns the average width.</returns>
		public static float GetAverageCharacterWidth( string inputStr, Graphics graphics, System.Drawing.Font font )
		{
			// An empty or null inputStr falls back to MeasuringString. Otherwise every code from
			// the lowest to the highest char is measured, so "AZ" measures all 26 letters A..Z,
			// not just two.
			string measuringStr = MeasuringString;
			SizeF size;
			if ( ! string.IsNullOrEmpty( inputStr ) )
			{
				char firstChar = ( char )0xffff;
				char lastChar = '\x0000';

				foreach ( char c in inputStr )
				{
					if ( c < firstChar )
						firstChar = c;
					if ( c > lastChar )
						lastChar = c;
				}

				StringBuilder sb = new StringBuilder();
				for ( char c = firstChar; c <= lastChar; c++ )
					sb.Append( c );

				measuringStr = sb.ToString();
			}

			// Measure the string.
			size = graphics.MeasureString( measuringStr, font );

			// Return the average width of a character.
			return size.Width / measuringStr.Length;
		}

		#endregion
		/// <summary>
		/// Size is given in pixels here, so dlFontPtSize is taken as a pixel height. The GDI font
		/// is selected into the bitmap's DC only to read TEXTMETRIC, and the previous object is
		/// restored before the DC is released and the GDI font deleted.
		/// </summary>
		public static TEXTMETRIC GetLvFontTextMetric( string lvFontName, int dlFontPtSize, FontStyle fontStyle )
		{
			using ( System.Drawing.Font font = new System.Drawing.Font( lvFontName, dlFontPtSize, fontStyle, GraphicsUnit.Pixel ) )
			using ( Bitmap bmp = new Bitmap( 300, 300 ) )
			using ( Graphics gr = Graphics.FromImage( bmp ) )
			{
				IntPtr hdc = gr.GetHdc();
				IntPtr hFont = font.ToHfont();
				IntPtr previousObject = SelectObject( hdc, hFont );
				TEXTMETRIC metric;
				FontConversion.GetTextMetrics( hdc, out metric );
				SelectObject( hdc, previousObject );
				gr.ReleaseHdc( hdc );
				DeleteObject( hFont );
				return metric;
			}
		}

		/// <summary>
		/// Calculate position
		/// </summary>
		public static Point GetUpdatedPositionForExtendedFont(ConversionContext context, Point pos0, string dlFontName, string csFontName, int fontHeight, int yFactor, int angle)
		{
			// Shifts text rotated 900 along X by the difference in descent between the source font
			// and the target device font. The other angles return the point unchanged. A missing
			// context or a non-positive size leaves pos0 as it is.
			string fontName = string.IsNullOrEmpty( dlFontName ) ? defaultFontName : dlFontName;
			int lvFontPtSize = fontHeight*yFactor;
			if (context != null && lvFontPtSize > 0)
			{
				var newPoint = pos0;
				if ( context.PrinterConverter != null )
				{
					double assumedDpi = 300;
					var lvFontMetric = GetLvFontTextMetric( fontName, lvFontPtSize, FontStyle.Regular );
					int csDescent = GetCsDescent( context, lvFontPtSize, csFontName );

					// tmDescent is in pixels at an assumed 300 dpi, converted to mm; e.g. 30 px
					// gives 2.54 mm, which becomes 254 centimicrons before csDescent is
					// subtracted.
					var lvFontDescent = lvFontMetric.tmDescent/assumedDpi*25.4;
					var centimicrons = ( int ) ( 100 * lvFontDescent + 0.5 ) - csDescent;

					switch ( angle )
					{
						case 0:
							break;

						case 900:
							newPoint.X = pos0.X + centimicrons;
							break;

						case 1800:
							break;

						case 2700:
							break;
					}
				}
				return newPoint;
			}

			return pos0;
		}

		/// <summary>
		/// Only "vector" fonts give a non-zero descent. Their ascent and internal leading are
		/// per-mille of height, e.g. height 1000, ascent 800 and leading 100 give 1000+100-800 =
		/// 300. Dot-matrix fonts, unknown fonts and missing device data give 0.
		/// </summary>
		static private int GetCsDescent(ConversionContext context, int fontHeight, string csFontName)
		{
			int descent = 0;
			if (context.PrinterConverter.CSDeviceData != null)
			{
				DeviceData fontData = context.PrinterConverter.CSDeviceData.GetFontData( csFontName );

				int internalLeading = 0;
				int Ascent = 0;
				string fontType = String.Empty;
				if ( fontData != null )
				{
					internalLeading = fontData.GetProperty( "internalleading", 0 );
					Ascent = fontData.GetProperty( "ascent", 0 );
					fontType = fontData.GetProperty( "fonttype", "dotmatrix" );
				}
				if ( fontType == "dotmatrix" )
				{
				}
				else if ( fontType == "vector" )
				{
					Ascent = Ascent * fontHeight/1000;
					internalLeading = internalLeading * fontHeight/1000;
					descent = internalLeading + fontHeight - Ascent;
				}
			}
			return descent;
		}

		#endregion

		#region Implementation

		public FontConversion(ConversionContext context)
		{
			this.context = context;
			XFactor = 1;
			YFactor = 1;
			TTFWidthPercent = 100;
		}

		/// <summary>
		/// Converts printer dots to hundredths of a mm using vertical dpi, rounded; 300 dots at 300
		/// dpi gives 2540. Without a printer converter the dpi comes from the loader's PCL
		/// configuration.
		/// </summary>
		public int LvFontHeightToCs( int val )
		{
			double VertDPI = Context.PrinterConverter != null ? Context.PrinterConverter.VertDPI :
				Context.Loader.GetPrinterVDPI(Context.Loader.GetPclConfiguration().printer_type);

			if (Context.PrinterConverter != null && string.Compare( Context.PrinterConverter.DriverName, "pe", true ) == 0
					&& Context.PrinterConverter.UldPrinter.PrinterName.ToUpper().Contains("MONARCH"))
			{
				// 5499 Monarch formula gives better results
				VertDPI = 300;
			}

			double heightInInches = val / VertDPI;
			double heightInMillimeters = heightInInches * 25.4;
			return ( int ) ( 100 * heightInMillimeters + 0.5 );
		}

		/// <summary>
		/// Same conversion as the height one but with horizontal dpi and no printer-specific
		/// override.
		/// </summary>
		public int LvFontWidthToCs( int val )
		{
			double HorzDPI = Context.PrinterConverter != null ? Context.PrinterConverter.HorzDPI :
				Context.Loader.GetPrinterHDPI(Context.Loader.GetPclConfiguration().printer_type);

			double widthInInches = val / HorzDPI;
			double widthInMillimeters = widthInInches * 25.4;
			return ( int ) ( 100 * widthInMillimeters + 0.5 );
		}

		/// <summary>
		/// The font-type flags must be read before dispatching, because the conversion paths below
		/// depend on them. Any exception is reported instead of being thrown, which leaves f partly
		/// filled.
		/// </summary>
		public void ConvertFont( ref global::Converter.Font f )
		{
			try
			{
				_isVectorFont = Context.Loader.IsVectorFont( FontChoice );
				_isProportionalFont = Context.Loader.IsProportionalFont( FontChoice );
				_isDownloadableFont = Context.Loader.IsDownloadableFont( FontChoice );
				if ( Context.PrinterConverter.LvPrinterType == LvPrinterType.Native )
				{
					DoNativePrinterFontConversion( ref f );
				}
				else if ( Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended )
				{
					DoExtendedPrinterFontConversion( ref f );
					// Extended vector fonts with no width given keep a 100% width ratio.
					if ( _isVectorFont && FontWidth <= 0 )
					{
						f.WidthRatio = 100;
					}
				}
				else
				{
					f.FaceName = ProcessTrueTypeFont( f );

					// A TrueType width above 100% is reported as a warning and reset to 100.
					if ( TTFWidthPercent > 100 )
					{
						f.WidthRatio = 100;
						Context.Report.AddMessage( MessageSeverity.Warning, MessageID.TTFWidthPercentMoreThan100Win );
					}
				}
			}
			catch ( Exception e )
			{
				Context.Report.ProcessException( e, MessageSeverity.Error, MessageID.FontConvertGeneralFailure, e.Message );
			}
		}

		/// <summary>
		/// Gets the average font width of the specified font size by finding out the average character width.
		/// </summary>
		/// <returns>Returns the average font width which is equal to the size of the font.</returns>
		/// <param name="fontName">Name of the font to look for</param>
		/// <param name="fontSize">Size of the font to look for</param>
		protected int GetAverageFontWidth(string fontName, int fontSize)
		{
			// Plain average of the integer pixel widths of each char in charsInFont at the given
			// pixel size; each width is truncated before summing.
			int sumAvgWidth = 0;
			for (int i = 0; i < charsInFont.Length; i++)
			{
				sumAvgWidth += GetAverageCharacterWidth(fontName, fontSize, charsInFont[i]);
			}
			return sumAvgWidth / charsInFont.Length;
		}

		/// <summary>
		/// Gets the average character width of the specified font family size by measuring width of the specified character.
		/// </summary>
		/// <param name="fontName">The font family whose dimensions is to be measured</param>
		/// <param name="fontSize">The font size whose dimensions is to be measured</param>
		/// <param name="character">The character whose width is to be measured</param>
		/// <returns>Returns the average width of the given character in the specified font family.</returns>
		protected int GetAverageCharacterWidth(string fontName, int fontSize, char character)
		{
			using (System.Drawing.Font font = new System.Drawing.Font(fontName, fontSize, GraphicsUnit.Pixel))
			using (Control ctrl = new Control())
			{
				Graphics gfx = ctrl.CreateGraphics();
				float widthInPixel = gfx.MeasureString(character.ToString(), font).Width;
				gfx.Dispose();
				return (int)widthInPixel;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Without a native-to-target printer converter the font falls back to Arial and an error
		/// is reported. A TrueType choice, or an empty font name from the PFT list, returns after
		/// setting only the face name.
		/// </summary>
		private void DoNativePrinterFontConversion( ref global::Converter.Font f )
		{
			if ( Context.PrinterConverter.NativeToCsPrnConv != null )
			{
				// Extract fonts list from printer PFT file
				string [] printerFontsList = Context.Loader.ObtainPrinterFontsList();

				// Extract font name from printer's PFT file
				string fontName = string.Empty;
				bool trueTypeFont = IsTrueTypeFont( FontChoice );
				if ( trueTypeFont )
				{
					fontName = ProcessTrueTypeFont( f );
				}
				else
				{
					fontName = GetFontNameByFontChoice( printerFontsList );
				}
				if ( string.IsNullOrEmpty( fontName ) )
				{
					fontName = defaultFontName;
					f.Height = LvFontHeightToCs( defaultFontHeight );
					trueTypeFont = true;
				}

				if ( trueTypeFont )
				{
					f.FaceName = fontName;
					return;
				}

				// Style bit 1 means bold and bit 2 means italic. Rotation is in tenths of a
				// degree, so 2700 gives quadrant 3.
				var isBold = ( DlFontStyle & 1 ) != 0;
				var isItalic = ( DlFontStyle & 2 ) != 0;

				var deviceFont = new DeviceFont( fontName, FontHeight, FontWidth, YFactor, XFactor, WidthRatio/100.0, isBold, isItalic,
					Rotation / 900,  _isVectorFont );

				var csDeviceFont = Context.PrinterConverter.NativeToCsPrnConv.ConvertFont( deviceFont );
				f.FaceName = csDeviceFont.FaceName;
				f.FontHeightInPoints = false;
				// Device height and width ratio come back as fractional units and are scaled by
				// 100 and rounded, e.g. 1.234 becomes 123.
				f.Height = ( int ) ( csDeviceFont.Height * 100 + 0.5 );
				f.WidthRatio = ( int ) ( csDeviceFont.WidthRatio * 100 + 0.5 );
				f.Charset = csDeviceFont.CharSet;
				f.PitchAndFamily = csDeviceFont.PitchAndFamily;
				f.Bold = isBold || csDeviceFont.Bold;
				f.Italic = isItalic || csDeviceFont.Italic;

				PosiXAdjust = (int)Math.Round( csDeviceFont.PosiDx * 100 );
				PosiYAdjust= (int)Math.Round( csDeviceFont.PosiDy * 100 );

				return;
			}

			SetDefaultFontOnNativeConversion(f);
			Context.Report.AddMessage( MessageSeverity.Error, MessageID.NativeFontNotSupported );
		}

		private void SetDefaultFontOnNativeConversion(global::Converter.Font f)
		{
			// Estimates the width ratio by assuming a glyph is half as wide as it is high; width
			// 10 and height 20 give (0.5/0.5) = 100%. A FontActualHeight of 0 makes the double
			// division infinite.
			double fontActualWidth = FontActualWidth * TTFWidthPercent / 100; // consonant with Ixriza Designer
			var estimatedHorzScaleFactor = 0.5;
			var weakWidthRatio = ( fontActualWidth / FontActualHeight ) / estimatedHorzScaleFactor; // consonant with Ixriza Designer (default value for conversion will be used)
			f.FaceName = "Arial";
			f.DefaultFontType = DefaultFontType.Proportional;
			f.Height = LvFontHeightToCs( FontActualHeight );
			f.WidthRatio = ( int ) ( 100 * weakWidthRatio + 0.5 );
			f.Weight = ( DlFontStyle == 1 || DlFontStyle == 3) ? 700 : 400;
			f.Italic = ( DlFontStyle == 2 || DlFontStyle == 3 );
			f.Bold = ( DlFontStyle == 1 || DlFontStyle == 3 );
		}

		private string GetFontNameByFontChoice( string[] fonts )
		{
			var result = string.Empty;
			// Out-of-range choices give an empty name, which the callers replace with the default
			// font.
			if ( FontChoice >= 0 && FontChoice < fonts.Length )
			{
				result = fonts[ FontChoice ];
			}
			return result;
		}

		bool IsTrueTypeFont( int fontChoice )
		{
			return Context.Loader.IsTrueTypeFont( fontChoice );
		}


		private void DoExtendedPrinterFontConversion( ref global::Converter.Font f )
		{
			// Extract fonts list from printer PFT file
			string [] printerFontsList = Context.Loader.ObtainPrinterFontsList();

			// Extract font name from printer's PFT file
			var fontName = string.Empty;
			var trueTypeFont = IsTrueTypeFont( FontChoice );
			if ( trueTypeFont )
			{
				fontName = ProcessTrueTypeFont( f );
			}
			else
			{
				fontName = GetFontNameByFontChoice( printerFontsList );
			}
			if ( string.IsNullOrEmpty( fontName ) )
			{
				fontName = defaultFontName;
				// In this fallback the height is the raw value 12 with no unit conversion, unlike
				// the native path. For a non-TrueType font the height is overwritten just below.
				f.Height = defaultFontHeight;
			}

			f.FaceName = fontName;

			if ( !trueTypeFont )
			{
				// Set height and width
				f.Height = LvFontHeightToCs( FontActualHeight );
				// Set charset
				if ( Context.PrinterConverter.CSDeviceData != null )
				{
					DeviceData fontData = Context.PrinterConverter.CSDeviceData.GetFontData( fontName );

					if ( fontData != null )
					{
						int charset = fontData.GetProperty( "charset", 0 );
						f.Charset = charset;
					}
				}
				

				// Set WidthRatio
				if ( _isVectorFont )
				{
					CalculateWidthRatioForVectorFont( f, fontName );
				}
				else
				{
					f.WidthRatio = WidthRatio;
				}
			}
		}

		private void CalculateWidthRatioForVectorFont( global::Converter.Font f, string fontName )
		{
			f.IsVectorFont = true;
			f.WidthRatio = 100;
			if ( Context.Options.AdvancedOptions.WarningOnDesignDifferences )
			{
				Context.Report.AddMessage( MessageSeverity.Warning, MessageID.VectorFontConvInaccuracy, fontName );
			}
		}

		/// <summary>
		/// Sets height, width ratio and style on f, and returns the face name to use after
		/// substitution or a font-existence check. The height is in points only when DlFontPtSize
		/// &gt; 0; otherwise it is in hundredths of a mm.
		/// </summary>
		private string ProcessTrueTypeFont( global::Converter.Font f )
		{
			string riFontName = DlFontName;

			int widthRatioCalculatedValue = 100;
			f.FontHeightInPoints = true;
			// Extracted font height is in points otherwise in inches
			// We support point-based height
			//
			f.Height = DlFontPtSize > 0 ? DlFontPtSize : LvFontHeightToCs( FontActualHeight );

			if ( IsFontSubstitute( riFontName ) )
			{
				riFontName = FontSubstitutes[ riFontName.ToLower() ];
				int pos;
				if ( ( pos = riFontName.IndexOf( ',' ) ) > 0 ) // in case of fonts with subname, for instance: Times New Roman, Cyrillic
				{
					riFontName = riFontName.Substring( 0, pos );
				}
				Context.Report.AddMessage( MessageSeverity.Warning, MessageID.TrueTypeFontNamingDifferent, DlFontName, riFontName );
			}
			else
			{
				var fontNameToVerify = riFontName;
				// Check if the original font is available in Windows Font directory or not
				if ( ! System.Windows.Media.Fonts.SystemFontFamilies.Contains( new System.Windows.Media.FontFamily(fontNameToVerify)) )
				{
					// Returns true when the font was not found and fontNameToVerify was changed to a substitute.
					if ( Context.Loader.VerifyTrueTypeFontExistenceAndChangeIfNeeded( ref fontNameToVerify ) )
					{
						riFontName = fontNameToVerify;
						Context.Report.AddMessage( MessageSeverity.Warning, MessageID.TrueTypeFontDoesNotExist, DlFontName );
					}
				}
			}

			// Use Font Width Ratio for fonts with the specified width
			// Scaled Truetype fonts stand out from other fonts as having SY values that specify a width to
			// scale the characters to and don't specify an X factor.
			// The character height value is specified in points 
			if ( DlFontPtSize > 0 )
			{
				// A non-zero corrected point size takes precedence for both the height and the
				// measurement.
				var dlFontPtSizeUsed = DlFontPtSizeCorrected != 0 ? DlFontPtSizeCorrected : DlFontPtSize;
				f.Height = ( int ) ( dlFontPtSizeUsed + 0.5 );

				try
				{
					FontStyle fontStyle = GetFontStyle( riFontName, DlFontStyle );
					double averageCharWidth;
					using ( System.Drawing.Font font = new System.Drawing.Font( riFontName, dlFontPtSizeUsed, fontStyle, GraphicsUnit.Point ) )
					using ( System.Drawing.Bitmap bmp = new System.Drawing.Bitmap( 300, 300 ) )
					using ( System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage( bmp ) )
						averageCharWidth = GetAverageCharacterWidth( Text, gr, font );
					double dpi = Context.Loader.GetPrinterHDPI( Context.Loader.GetPclConfiguration().printer_type );
					// Converts the average glyph width to printer dots; e.g. 36 at 300 dpi gives
					// 36*300/72 = 150.
					double fontWidthDots = averageCharWidth * dpi / 72.0;

					double widthToScale = TTFWidthPercent * FontWidth / 100;

					if ( DlFontPtSizeCorrected != 0 )
					{
						f.Width = LvFontWidthToCs( ( int ) ( fontWidthDots + 0.5 ) );
					}
					else if ( Context.PrinterConverter.IsWindowsPrinter )
					{
						// The ratio is the requested width over the measured width, as a
						// percentage; 75/150 gives 50, which the next check resets to 100.
						widthRatioCalculatedValue = ( int ) ( 100 * ( widthToScale / fontWidthDots + 0.005 ) );
						if (widthRatioCalculatedValue <= 50) // not quite consonant with Ixriza Designer, 
						{                                                                               // but gives much better results for gblaba_ri_1 (ID-002587)
							widthRatioCalculatedValue = 100;
						}
						f.WidthRatio = TTFWidthPercent == 0 || TTFWidthPercent == 100 ? 100 : widthRatioCalculatedValue;
					}
					else
					{
						f.WidthRatio = TTFWidthPercent;
						f.IsVectorFont = true;
					}
				}
				catch ( Exception )
				{
					f.WidthRatio = TTFWidthPercent;
				}
			}
			else
			{
				f.FontHeightInPoints = false;
			}
			// 0 and 100 both mean unscaled, and this overrides any ratio set above.
			if ( TTFWidthPercent == 0 || TTFWidthPercent == 100 )
			{
				f.WidthRatio = 100;
			}

			if ( Context.Options.AdvancedOptions.WarningOnDesignDifferences 
				&& (TTFWidthPercent != 100))
			{
				Context.Report.AddMessage( MessageSeverity.Warning, MessageID.TTFWRDesignDifferences );
			}

			f.Weight = ( DlFontStyle == 1 || DlFontStyle == 3 ) ? 700 : 400;
			f.Italic = ( DlFontStyle == 2 || DlFontStyle == 3 );
			f.Bold = ( DlFontStyle == 1 || DlFontStyle == 3 );

			return riFontName;
		}

		/// <summary>
		/// A leading '@' marks a vertical-writing name, so it is removed before the family lookup.
		/// Style 0 keeps the first style the family supports; 1, 2 and 3 force bold, italic or both
		/// whatever the family offers.
		/// </summary>
		public static FontStyle GetFontStyle( string fontName, short dlFontStyle )
		{
			var originalFontName = fontName.StartsWith( "@" ) ? fontName.Substring( 1 ) : fontName;
			var fontFamily = new FontFamily( originalFontName );
			var defaultFontStyle = FontStyle.Regular;
			if ( fontFamily.IsStyleAvailable( FontStyle.Regular ) )
			{
				defaultFontStyle = FontStyle.Regular;
			}
			else if ( fontFamily.IsStyleAvailable( FontStyle.Bold ) )
			{
				defaultFontStyle = FontStyle.Bold;
			}
			else if ( fontFamily.IsStyleAvailable( FontStyle.Italic ) )
			{
				defaultFontStyle = FontStyle.Italic;
			}
			else if ( fontFamily.IsStyleAvailable( FontStyle.Underline ) )
			{
				defaultFontStyle = FontStyle.Underline;
			}
			else if ( fontFamily.IsStyleAvailable( FontStyle.Strikeout ) )
			{
				defaultFontStyle = FontStyle.Strikeout;
			}

			var riFontStyle = defaultFontStyle;
			switch ( dlFontStyle )
			{
				case 0:
					break;

				case 1:
					riFontStyle = FontStyle.Bold;
					break;

				case 2:
					riFontStyle = FontStyle.Italic;
					break;

				case 3:
					riFontStyle = FontStyle.Bold | FontStyle.Italic;
					break;
			}
			return riFontStyle;
		}

		#endregion

		#region Auxiliary

		public static readonly string TrueTypeFonts = "TrueType Fonts";

		private readonly ConversionContext context;
		private static Dictionary<string, string> fontSubstitutes;

		// This set contains chars from CP 437, which are possible to use in PS fonts.
		private static readonly string charsInFont="ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefdhijklmnopqrstuvwxyz0123456789/*-+()!@#$%^&()_=<>.,;:'|";

		// This string should contain chars of the Latin Alphabet and numbers.
		public static readonly string MeasuringString = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefdhijklmnopqrstuvwxyz0123456789";
		private bool _isVectorFont = false;
		private bool _isProportionalFont = false;
		private bool _isDownloadableFont = false;
		private static readonly int defaultFontHeight = 12;
		private static readonly string defaultFontName = "Arial";
		private const int logPixelX = 88;

		[DllImport( "gdi32.dll", CharSet = CharSet.Unicode )]
		private static extern bool GetTextMetrics( IntPtr hdc, out TEXTMETRIC lptm );

		[DllImport( "gdi32" )]
		static extern IntPtr SelectObject( IntPtr hdc, IntPtr hObj );

		[DllImport( "gdi32" )]
		static extern bool DeleteObject( IntPtr hObject );

		[DllImport( "gdi32.dll" )]
		static extern int GetDeviceCaps( IntPtr hdc, int index );

		#endregion
	}
}
