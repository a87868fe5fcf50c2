/*
 * Builds the document's General section from a label by copying header fields, passwords and
 * printer settings, then stores the result on the context's document. ConvertToUld is the only
 * public entry point. It creates a PrinterConverter, places it on the context and runs it, then
 * attaches the general section to the document and sets the layer masks.
 */
using System;

using Converter;
using static LvConverter.LvLabel;

namespace LvConverter
{
    public class GeneralConverter : IConverter
    {
        private ConversionContext _Context;
        private Label _label;
        private LvPclCfg _pclCfg;

        public GeneralConverter(ConversionContext context, Label lbl, LvPclCfg pclCfg)
        {
            _Context = context;
            _label = lbl;
            _pclCfg = pclCfg;
        }

        public ConversionContext Context => _Context;

        public void ConvertToUld()
        {
            General general = new General();
            
            general.Version = _label.version;
            general.xOffset = _label.x_offset;
            general.yOffset = _label.y_offset;
            // view_orientation is scaled by 900, so 1 becomes 900 and 3 becomes 2700.
            general.PrintRotation = _label.view_orientation * 900;
            general.Description = _label.description;

            // Passwords

            ConvertPasswords(general);

            // For a while we are going to memorize printer configuration for paper item
            
            PrinterConverter printerConv = new PrinterConverter(Context, _label, _pclCfg);
            
            // Stored on the context before its conversion runs, and it stays there after this
            // method returns.
            Context.PrinterConverter = printerConv;
            printerConv.ConvertToUld();
            general.Printer = printerConv.UldPrinter;

            Context.Document.General = general;
            
            general.layersShown = enumLayers.plLabel;
            // The printed-layer mask depends on whether the loader allows the run separator;
            // otherwise only the label layer prints, matching the layers shown.
            general.layersPrinted = 
                Context.Loader.AllowRunSeparator() ? (enumLayers)0x40000003 : enumLayers.plLabel;
        }

        private void ConvertPasswords(General general)
        {
            if (!string.IsNullOrEmpty(_label.password))
            {
                general.OwnerPassword = _label.password;
            }

            if (!string.IsNullOrEmpty(_label.print_password))
            {
                // A print password is kept only together with an owner password. Without an owner
                // password, a warning goes to the report and the print password is dropped.
                if (string.IsNullOrEmpty(_label.password))
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.PrintOnlyPasswordConvFailure);
                }
                else
                {
                    general.PrintPassword = _label.print_password;
                }
            }
        }
    }
}
