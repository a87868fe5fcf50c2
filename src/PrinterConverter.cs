using System;
using System.Linq;
using Converter; using String = System.String;



namespace LvConverter
{
	/// <summary>
	/// Class used to implement the printer converter to convert printer related data,
	/// Note this class needs functions to access printer and PCL settings information hence it shoud be used after
	/// it should be used after 
	/// the connection to the printer has ben estableshed
	/// all printer independent printer settings has beenprocessed
	/// all object were converted
	/// </summary>
	public class PrinterConverter : IConverter
	{
		#region Members

		private readonly ConversionContext _context;
		private readonly LvLabel.Label _lbl;
		private readonly LvPclCfg _pclCfg;

		private global::Converter.UldPrinter _uldPrinter;

		private System.Windows.Point? windowsPrintingOffsets;

		#endregion

		#region Constructor & Destructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">Converter context to be passed to all conversione related work</param>
		/// <param name="lbl">Label object to be converted</param>
		/// <param name="pclCfg">printer configuration</param>
		public PrinterConverter(ConversionContext context, LvLabel.Label lbl, LvPclCfg pclCfg)
		{
			_context = context;
			_lbl = lbl;
			_pclCfg = pclCfg;

			// Dravenex printers are checked before native ones, so a type both loader calls accept
			// is classed as Extended; anything neither accepts falls back to Windows.
			bool isFenritorPrinter = Context.Loader.IsDravenexPrinter(_pclCfg.printer_type);
			bool isNativePrinter = Context.Loader.IsNativePrinter(_pclCfg.printer_type);

			if (isFenritorPrinter)
			{
				LvPrinterType = LvPrinterType.Extended;
			}
			else if (isNativePrinter)
			{ 
				LvPrinterType = LvPrinterType.Native;
			}
			else
			{
				LvPrinterType = LvPrinterType.Windows;
			}

            // Types up to 10000 take their resolution from the loader's per-type tables; higher
            // values take it from the Windows printer instead.
            if (pclCfg.printer_type <= 10000)
            {
                HorzDPI = Context.Loader.GetPrinterHDPI(pclCfg.printer_type);
                VertDPI = Context.Loader.GetPrinterVDPI(pclCfg.printer_type);
            }
            else
            {
                HorzDPI = Context.Loader.GetWinPrinterHDpi();
                VertDPI = Context.Loader.GetWinPrinterVDpi();
            }

            // Windows printers get the fixed family name "windows"; Extended and Native ones ask
            // the loader for the driver family.
            if (LvPrinterType ==  LvPrinterType.Windows)
            {
                FamilyName = "windows";
            }
            else
            {
                FamilyName = Context.Loader.GetDriverFamilyName();
            }
		}

		#endregion

		#region Public properties

		public ConversionContext Context { get { return _context; } }

		#endregion

		#region Printer properties

		public bool IsWindowsPrinter { get { return LvPrinterType == LvPrinterType.Windows; } }

		public LvPrinterType LvPrinterType { get; private set; }

		public double HorzDPI { get; private set; }

		public double VertDPI { get; private set; }

		public string FamilyName { get; private set; }

		public string DriverName { get; private set; }

		public LvConverter.CSDeviceData CSDeviceData { get; set; }

		public DeviceConverter NativeToCsPrnConv { get; set; }

		public bool IsColorPrinter
		{
			get
			{
				bool result = false;

				switch (LvPrinterType)
				{
					case LvConverter.LvPrinterType.Extended:
						// A device reporting more than two colours counts as colour; with no
						// device data, or no "colors" property, the default of 2 gives false.
						if (CSDeviceData != null && CSDeviceData.GetPropertyOpt("colors", 2 /*default colors */) > 2)
						{
							result = true;
						}
						break;

					case LvConverter.LvPrinterType.Native:
						// Windows printers fall to the default case and are never reported as
						// colour.
						if (Context.Loader.IsColorNativePrinter(_pclCfg.printer_type))
						{
							result = true;
						}
						break;

					default: break;
				}

				return result;
			}
		}

		public global::Converter.UldPrinter UldPrinter
		{
			get
			{
				return _uldPrinter;
			}
		}

		public void ConvertToUld()
		{
			// Native printers are treated like Extended ones here, so both set THTPrinter and go
			// through the driver lookup below.
			bool isExtPrinter = LvPrinterType == LvPrinterType.Extended || LvPrinterType == LvPrinterType.Native;
			string newPrinterName = ConvertPrinterName();
			string port = _pclCfg.printerPort;

			_uldPrinter = new global::Converter.UldPrinter();
			_uldPrinter.PrinterName = newPrinterName;

			_uldPrinter.Port = port;

			_uldPrinter.THTPrinter = isExtPrinter;

			if (isExtPrinter)
			{
				// An empty name means no template or target device was resolved, so the default
				// printer is used instead of a named driver.
				if (!string.IsNullOrEmpty(newPrinterName))
				{
					_uldPrinter.InstallMissingDravenexPrinter = Context.Options.AdvancedOptions.InstallMissingDravenexPrinters;

					if (LvPrinterType == LvConverter.LvPrinterType.Extended)
					{
						_uldPrinter.DriverName = Context.Loader.GetDravenexDriverName();
						// The upper-case driver name is kept only in the DriverName property; the
						// ULD printer keeps the name as the loader returned it.
						DriverName = _uldPrinter.DriverName.ToUpper(); //conversion needed by tsc (bug 12256)
						_uldPrinter.InternalModelName = Context.Loader.GetDravenexModelName();
					}
					else if (LvPrinterType == LvConverter.LvPrinterType.Native)
					{
						// NativeToCsPrnConv is set by ProcessNativePrinter during
						// ConvertPrinterName; a non-empty name implies the device was found, so it
						// is not null here.
						_uldPrinter.DriverName = NativeToCsPrnConv.GetProperty("tgtdriver", "");
						_uldPrinter.InternalModelName = NativeToCsPrnConv.GetProperty("tgtinternal", "");
					}
				}
				else
				{
					//Tsip uses default printer if non specified
					_uldPrinter.UseDefaultPrinter = true;
				}
			}

			// Settings are converted after the printer record exists, because SetPrinterSettings
			// attaches them only when _uldPrinter is not null.
			PrinterSettingsConverter printerSettingsConverter = new PrinterSettingsConverter(_context, _lbl, _pclCfg);
			printerSettingsConverter.ConvertToUld();

			SetPrinterSettings(printerSettingsConverter);
		}

		private void SetPrinterSettings(PrinterSettingsConverter conv)
		{
			if (_uldPrinter != null)
			{
				_uldPrinter.PrinterSettings = conv.PrinterSettings;
			}
		}

		public double HorzPixelToMM(double pixVal)
		{
			// A pixel count over dots per inch gives inches, times 25.4 gives mm; e.g. 300 px at
			// 300 DPI = 25.4 mm. A zero DPI gives infinity or NaN.
			return pixVal * 25.4 / HorzDPI;
		}

		public double VertPixelToMM(double pixVal)
		{
			return pixVal * 25.4 / VertDPI;
		}

		public double HorzPixelToHundredthsOfInch(double pixVal)
		{
			// Adds 0.5 for rounding by a cast, so 300 px at 300 DPI returns 100.5.
			return pixVal * 100 / HorzDPI + 0.5;
		}

		public double VertPixelToHundredthsOfInch(double pixVal)
		{
			return pixVal * 100 / VertDPI + 0.5;
		}

		public LvLabel.Label Label
		{
			get { return _lbl; }
		}

		/// <summary>
		/// Return Windows Print offsets from the loader; the value is read once and cached
		/// </summary>
		public System.Windows.Point WindowsPrintingOffset
		{
			get
			{
				// Read once from the loader on first access and cached for later calls.
				if (!windowsPrintingOffsets.HasValue)
					windowsPrintingOffsets = Context.Loader.GetWindowsPrintingOffsets();
				return (System.Windows.Point)windowsPrintingOffsets;
			}
		}

		#endregion

		protected string ConvertPrinterName()
		{
			string result = string.Empty;

			//Prepoulate the printer name based on the printer type
			switch (LvPrinterType)
			{
				case LvConverter.LvPrinterType.Extended:
					result = ProcessExtendedPrinter();
					break;

				case LvConverter.LvPrinterType.Native:
					result = ProcessNativePrinter();
					break;
				
				case LvConverter.LvPrinterType.Windows:
				default:
					// Windows printers and any unexpected type keep the name stored in the
					// configuration unchanged.
					result = _pclCfg.printerName;
					break;
			}

			return result;
		}

		/// <summary>
		/// Process Extended printer information. It will read the tempate form the LV file, find the respective driver data
		/// and store it in CSDeviceData
		/// </summary>
		protected string ProcessExtendedPrinter()
		{
			string printerName = _pclCfg.printerName;
			string template = printerName;

			// A name carrying the " - (X)" marker names its device without the marker; any other
			// name is the device name itself.
			if (printerName.Contains(" - (X)"))
			{
				template = printerName.Replace(" - (X)", "");
			}

			string driver = Context.Loader.GetDravenexDriverName();
			string mfg = Context.Loader.GetDravenexMfgName();

			// Load driver data
			CSDeviceData = GetCodeSoftDriverData(driver, mfg, template);

			return template;
		}

		/// <summary>
		/// Create driver database and return some basic information
		/// </summary>
		/// <param name="driver"></param>
		/// <param name="family"></param>
		/// <param name="device"></param>
		/// <returns></returns>
		protected CSDeviceData GetCodeSoftDriverData(string driver, string family, string device)
		{
			CSDeviceData driverData = null;
			// Any failure in the database lookup is swallowed and null is returned, so callers
			// must allow for missing device data.
			try
			{
				CSDatabaseCache cache = new CSDatabaseCache(Context);
				var database = cache.GetDatabase(family, device);

				driverData = database.FindDevice(driver, family, device);
			}
			catch (Exception)
			{
			}
			return driverData;
		}

		protected string ProcessNativePrinter()
		{
			string result = string.Empty;
			string familyName = Context.Loader.GetCurrentPrinterFamilyName();
			string deviceName = _pclCfg.printerName;

            string virtualSuffix = " - (v)";
            // The suffix is compared in lower case, so " - (V)" is removed as well; e.g. "Model -
            // (V)" becomes "Model".
            if (deviceName.ToLower().EndsWith(virtualSuffix))
            {
                deviceName = deviceName.Substring(0, deviceName.Length - (virtualSuffix.Length));
            }


			try
			{
				DatabaseCache cache = new DatabaseCache(Context);
				var database = cache.GetDatabase(familyName, deviceName);
				if (database != null)
				{
					DeviceConverter dev = database.FindDevice(deviceName);
					// Set even when the device is null; ConvertToUld reads it only when a target
					// name came back.
					NativeToCsPrnConv = dev;

					if (dev != null)
					{
						result = dev.GetTargetDevice();
						if (!string.IsNullOrEmpty(result))
						{
							// Only Imperfect and Bad quality are reported; any other quality
							// passes without a message.
							switch (dev.GetConversionQuality())
							{
								case ConversionQuality.Imperfect:
									this.Context.Report.AddMessage(MessageSeverity.Warning, MessageID.NativePrinterImperfectSupported, deviceName, result);
									break;
								case ConversionQuality.Bad:
									this.Context.Report.AddMessage(MessageSeverity.Error, MessageID.NativePrinterBadSupported, deviceName, result);
									break;
							}
						}
						else //no support at all
						{
							this.Context.Report.AddMessage(MessageSeverity.Error, MessageID.NativePrinterNotSupported, deviceName);
						}
					}
					else
					{
						//log the nativeprinter is not supported
						this.Context.Report.AddMessage(MessageSeverity.Error, MessageID.NativePrinterNotSupported, deviceName);
					}
				}
				else
				{
					//log the nativeprinter is not supported
					this.Context.Report.AddMessage(MessageSeverity.Error, MessageID.NativePrinterNotSupported, deviceName);
				}
			}
			catch (Exception ex)
			{
				//log the exception and fail the conversion
				this.Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.NativePrinterConvGeneralFailure, ex.Message);
			}
			return result;
		}
	}
}
