/*
 * Builds the printer settings record for one label. ConvertToUld branches on the printer type read
 * from Context.PrinterConverter, so that converter must already be set and typed. Extended
 * printers get the loader's DEVMODE bytes. Native printers get temperature, speed and option flags
 * derived from label fields. Every printer then gets a support type mapped from the sensor
 * description, plus a job modifier file when the label names one. Masks is cleared first and then
 * gains a bit for each group of settings handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;
using Converter; using String = System.String;
using System.Text.RegularExpressions;

namespace LvConverter
{
	/// <summary>
	/// Convert printer settingd in label and print control , then sets associated data into SettingsData property of the printer converter object
	/// This conversion should be done after connection to the printer has been established - prnter settings may be printer dependant
	/// </summary>
	public class PrinterSettingsConverter : IConverter
	{
		#region Members

		protected readonly ConversionContext _context;
		protected readonly LvLabel.Label _label;
		protected readonly LvPclCfg _pclCfg;
		/// <summary>
		/// Created once in the constructor and filled in place; each converter instance owns one
		/// settings object, which callers take from PrinterSettings.
		/// </summary>
		protected readonly global::Converter.PrinterSettings _printerSettings;

        /// <summary>
        /// Compared without regard to case, so a file already ending in .JMS is not given a second
        /// extension.
        /// </summary>
        private readonly string _jobModExtension = ".jms";
		#endregion

		#region Constructor & Destructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context"></param>
		/// <param name="lbl"></param>
		/// <param name="pclCfg"></param>
		public PrinterSettingsConverter(ConversionContext context, LvLabel.Label lbl, LvPclCfg pclCfg)
		{
			_context = context;
			_label = lbl;
			_pclCfg = pclCfg;
			_printerSettings = new global::Converter.PrinterSettings();
		}

		#endregion

		#region Public properties

		public ConversionContext Context { get { return _context; } }

		#endregion

		#region Conversion

		public global::Converter.PrinterSettings PrinterSettings { get { return _printerSettings; } }

		public void ConvertToUld()
		{
            _printerSettings.Masks = PrinterSettingsMasks.None; 
			if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended)
			{
                // DevModeABytes 
				byte[] devMode = Context.Loader.GetDevMode();
                _printerSettings.DevModeABytes = devMode;
                _printerSettings.Masks |= PrinterSettingsMasks.DEVMODE;
				
				//Check if user.ini exists
				string userIniPath = System.IO.Path.Combine(ConverterConfig.ConverterDocumentsPath, "user.ini");
				if (!System.IO.File.Exists(userIniPath))
				{
					Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DriverCfgFileDoesNotExist, userIniPath);
				}

			}
			else if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native)
			{
				ConvertTemperature();
				ConvertPrintSpeed();

				if (_label.sensor_type == 3)//Marked
				{
					_printerSettings.StdOptions |= 8; // reverse feed
				}

				if (_label.ribbon == 2)//On outside
				{
					_printerSettings.StdOptions |= 4; // ribbon saver
				}
				if (_label.flip_label != 0) // Not disabled - 'ON' and 'PC
				{
					_printerSettings.StdOptions |= 64; // mirror
				}
				if (_label.cutter != 0) // 'Symbol/Novexx/Tempra x000 or LogitecH
				{
					_printerSettings.StdOptions |= 1024; // cutter
					// A cutter value of -1 sets both bits, so StdOptions gains 1024 + 2048 = 3072
					// on top of any earlier flags; any other non-zero value sets only the cutter
					// bit.
					if (_label.cutter == -1) // Symbol/Novexx/Tempra 8000 or LogitecHB
					{
						_printerSettings.StdOptions |= 2048; // peeler
					}
				}
				_printerSettings.Masks |= PrinterSettingsMasks.STDSETTINGS;
				Context.Report.AddMessage(MessageSeverity.Warning, MessageID.NativePrnSettingsNotConverted);
			}

			_printerSettings.SupportType = ConvertSensorTypeToSupportType(Context, _label.sensor_type);
			_printerSettings.Masks |= PrinterSettingsMasks.SUPPORTSENSOR; //always setup as it is required by db printers

            if (!String.IsNullOrEmpty(_label.job_modifier_file))
            {
                // Path.Combine returns the label's name unchanged when it is already rooted, so
                // only relative names are resolved against the miscellaneous folder.
                string jobModifierFile = Path.Combine(_context.Options.SourceDirectories.MiscellaneousFilePath, _label.job_modifier_file);
                if (String.Compare(Path.GetExtension(jobModifierFile), _jobModExtension,true) != 0)
                {
                    // Appends the extension without doubling a trailing dot: "jobA." becomes
                    // "jobA.jms", "jobA" becomes "jobA.jms", and "jobA.txt" becomes
                    // "jobA.txt.jms".
                    string suffix = jobModifierFile.EndsWith(".") ? _jobModExtension.Substring(1) : _jobModExtension;
                    jobModifierFile += suffix;
                }
                // The existence check runs on the name with the extension added; a missing file is
                // reported as an error and leaves JobModifier and its mask unset.
                if (File.Exists(jobModifierFile))
                {
                    _printerSettings.JobModifier = jobModifierFile;
                    _printerSettings.Masks |= PrinterSettingsMasks.JOBMODFILE;
                    Context.Report.AddMessage(MessageSeverity.Info, MessageID.JobModifierSuccess);
                }
                else
                {
                    Context.Report.AddMessage(MessageSeverity.Error, 
                                              MessageID.JobModifierNotFound, 
                                              jobModifierFile);
                }
            }
		}

		/// <summary>
		/// For native printers the label's speed index selects an entry in the loader's speed list.
		/// An entry that starts with a number followed by " in. per sec." gives inches times 254,
		/// so "2,5 in. per sec." parses as 2.5 and yields 635. Any other entry gives a percentage
		/// position in the list, e.g. index 2 of 5 entries is 100*2/4 = 50.
		/// </summary>
		private void ConvertPrintSpeed()
		{
			if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended)
			{
				string modelName = Context.Loader.GetDravenexModelName();
				string port = _pclCfg.printerPort;
				int speed = 0;

				if (Context.Loader.GetPrintSpeedX(modelName, port, out speed))
				{
					_printerSettings.PrintSpeed = speed;
				}
				
			}
			else if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native)
			{
                int speedIndex = _label.speed;
                var speeds = Context.Loader.GetPrinterSpeeds();
                // At least two entries are needed because the percentage divides by Length - 1; an
                // out-of-range index leaves both speed fields untouched.
                if (speeds != null && speeds.Length > 1 && speedIndex >= 0 && speedIndex < speeds.Length)
                {
                    Regex impRegEx = new Regex(@"(?<Speed>^[0-9]*(?:[\.|,][0-9]*)?)(?<SpeedDesc>( in. per sec.){1}?)", RegexOptions.IgnoreCase);
                    var mtch = impRegEx.Match(speeds[speedIndex]);

                    double inchesPerSecond;
                    if (mtch.Success && double.TryParse(mtch.Groups["Speed"].Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out inchesPerSecond))
                        _printerSettings.PrintSpeed = (int)(25.4 * 10 * inchesPerSecond);
                    else
                        _printerSettings.PrintSpeed100 = 100 * speedIndex / (speeds.Length - 1);
                }
			}

            // The speed bit is set even when no speed field was assigned above.
            _printerSettings.Masks |= PrinterSettingsMasks.PRINTSPEED;
		}

		//may be a bad name for this method, but it sets HeadTemperature or HeadTemperature100 depending on the converter type
		private void ConvertTemperature()
		{
			if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended)
			{
				string modelName = Context.Loader.GetDravenexModelName();
				string port = _pclCfg.printerPort;
				int temperature = 0;

				if (Context.Loader.GetHeadTemperatureX(modelName, port, out temperature))
				{
					_printerSettings.HeadTemperature = temperature;
				}

			}
			else if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native)
			{
				int temperatureIdx = _label.temperature;
				int nMin = 0; int nMax = 0; int nTxtMin = 0; int nTxtMax = 0;
                Context.Loader.GetTemperatureRange(out nMin, out nMax, out nTxtMin, out nTxtMax);
				
				// Requiring nMax > nMin rules out a zero divisor; an index outside the range
				// leaves HeadTemperature100 unset while the mask is still added.
				if(nMax > nMin && nMin <= temperatureIdx && temperatureIdx <= nMax)
					_printerSettings.HeadTemperature100 = 100 * (temperatureIdx - nMin) / (nMax - nMin);
				
				_printerSettings.Masks |= PrinterSettingsMasks.TEMPERATURE;
			}
		}

		/// <summary>
		/// Keys are lower-case descriptions matched exactly, which is why the description is
		/// lowered before lookup; two keys map to lppxLabelGap and "tickets" maps to an empty
		/// string.
		/// </summary>
		private static Dictionary<string, string> _sensorTypes = new Dictionary<string, string>()
		{
			{"no support", "lppxNoSupport"},
			{"with gap", "lppxLabelGap"},
			{"continuous", "lppxContinuous"},
			{"marked", "lppxLabelMark"},
			{"tickets", ""},
			{"with variable length", "lppxVarLength"},
			{"marked above", "lppxLabelMarkAbove"},
			{"marked below", "lppxLabelMarkBelow"},
			{"with notch", "lppxLabelNotch"},
			{"fanfold into", "lppxFanfoldInto"},
			{"fanfold over", "lppxFanfoldOver"},
			{"lower down", "lppxLowerDown"},
			{"lower up", "lppxLowerUp"},
			{"upper down", "lppxUpperDown"},
			{"upper up", "lppxUpperUp"},
			{"advanced gap", "lppxAdvancedGap"},
			{"advanced notch", "lppxAdvancedNotch"},
			{"labels with gap", "lppxLabelGap"},
		};

        /// <summary>
        /// An empty description or one not in the table yields lppxNoSupport.
        /// </summary>
        public static string ConvertSensorTypeToSupportType(ConversionContext context, int sensorType)
		{
			string description = context.Loader.GetSensorTypeDescription(sensorType);
			string result = "lppxNoSupport";

			if (string.IsNullOrEmpty(description))
			{
				return result;
			}

			description = description.ToLower();

			string value;
			if (_sensorTypes.TryGetValue(description, out value))
			{
				result = value;
			}

			return result;
		}

		#endregion
	}
}
