using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;

namespace LvConverter
{
    /// <summary>
    /// Structure that holds a conversion report and serializes/deserializes it.
    /// </summary>
    [Serializable]
    public class ConversionReport
    {
        #region Data

        /// Conversion messages.
        private ObservableCollection<ConversionMessage> _messages
            = new ObservableCollection<ConversionMessage>();

        /// Scope stack based on _message collections.
        private Stack<ObservableCollection<ConversionMessage>> _scopeStack =
            new Stack<ObservableCollection<ConversionMessage>>();

        #endregion

        #region Constructors

        /// Constructor.
        public ConversionReport()
        {
            // Starts with the root collection pushed on the scope stack, so Peek always has a
            // target even before any scope is begun.
            Reset();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the number of converted objects.
        /// </summary>
        /// <value>The number of converted objects.</value>
        public int ConvertedObjects
        {
            get;
            set;
        }

        /// <summary>
        /// Gets conversion messages;
        /// </summary>
        /// <value>The messages.</value>
        public ObservableCollection<ConversionMessage> Messages
        {
            get
            {
                return _messages;
            }
        }

        /// <summary>
        /// Gets or sets the conversion options.
        /// </summary>
        /// <value>The conversion options.</value>
        public ConversionOptions Options
        {
            get;
            set;
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when [report changed].
        /// </summary>
        public event ConversionReportChangedEventHandler ReportChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the message count.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <returns>The count of messages.</returns>
        public int GetMessageCount(MessageSeverity kind)
        {
            int iCount = 0;
            // Counts only the current scope's direct messages, not nested children or outer
            // scopes; at the root this is the top-level list.
            foreach (ConversionMessage message in _scopeStack.Peek())
            {
                if (message.Severity == kind)
                    iCount++;
            }

            return iCount;
        }

        /// <summary>
        /// Resets conversion report.
        /// </summary>
        public void Reset()
        {
            // Clearing then re-pushing Messages keeps the stack bottom as the same root collection
            // the Messages property exposes.
            Messages.Clear();

            _scopeStack.Clear();
            _scopeStack.Push(Messages);

            // Reset sends an empty index array, meaning the whole tree changed rather than one
            // entry.
            OnReportChanged(ConversionReportChangedAction.Reset, new int[] { }, null);
        }

        /// <summary>
        /// Begin a new conversion scope.
        /// </summary>
        /// <param name="messageID">Message to add.</param>
        /// <param name="parameters">Message parameters.</param>
        public void BeginScope(MessageID messageID, params object[] parameters)
        {
            // The scope header starts as Info; EndScope later raises its severity to the worst
            // nested severity and swaps its ID for the outcome message.
            ConversionMessage message = new ConversionMessage
                {
                    Severity = MessageSeverity.Info,
                    ID = messageID,
                    Parameters = parameters != null ? parameters : new object[] { }
                };
            // The header is added to the parent before its child list is pushed, so
            // GetChangeIndex(true) skips the new child level and returns the header's path, e.g.
            // [2, 0] for the first child of the third root message.
            _scopeStack.Peek().Add(message);
            _scopeStack.Push(message.Messages);
            OnReportChanged(
                ConversionReportChangedAction.Add, GetChangeIndex(true), message);
        }

        /// <summary>
        /// End conversion current scope.
        /// </summary>
        /// <param name="msgIDSuccess">msgIDSuccess message ID.</param>
        /// <param name="msgIDWarning">msgIDWarning message ID.</param>
        /// <param name="msgIDError">msgIDError message ID.</param>
        /// <param name="msgIDFatalError">msgIDFatalError message ID.</param>
        /// <param name="parameters">Message parameters.</param>
        /// <param name="bInfoOptional">True if Info message is optional</param>
        public void EndScope(
            MessageID msgIDSuccess,
            MessageID msgIDWarning,
            MessageID msgIDError,
            MessageID msgIDFatalError,
            object[] parameters,
            bool bInfoOptional = false)
        {
            // The root collection is never popped, so an unmatched EndScope is ignored and the
            // stack never empties.
            if (_scopeStack.Count > 1)
            {
                ObservableCollection<ConversionMessage> innerMessages = _scopeStack.Pop();
                // BeginScope added the header last in the parent; this relies on nothing else
                // being appended to the parent while the scope was open.
                ConversionMessage message = _scopeStack.Peek()[_scopeStack.Peek().Count - 1];
                // The index is taken before the header is removed, so it still points at the
                // header's position for the Change or Remove notification.
                int[] iChangeIndex = GetChangeIndex(false);
                ConversionMessage originalmessage = message;
                // The header is taken out and added back at the end, so listeners of the
                // observable collection see a remove and an add for it.
                _scopeStack.Peek().RemoveAt(_scopeStack.Peek().Count - 1);

                MessageSeverity maxseverity = message.Severity;
                foreach (ConversionMessage innerMessage in innerMessages)
                {
                    if (innerMessage.Severity > maxseverity)
                        maxseverity = innerMessage.Severity;
                }

                // A scope with only Info children is dropped when bInfoOptional is set and it has
                // no children at all; a scope with any warning or worse is always kept.
                if (maxseverity > MessageSeverity.Info)
                {
                    if (maxseverity > message.Severity)
                        message.Severity = maxseverity;
                }
                else if (bInfoOptional && (innerMessages.Count == 0))
                    message = null;

                if (message != null)
                {
                    switch (message.Severity)
                    {
                        case MessageSeverity.Info:
                            message.ID = msgIDSuccess;
                            break;
                        case MessageSeverity.Warning:
                            message.ID = msgIDWarning;
                            break;
                        case MessageSeverity.Error:
                            message.ID = msgIDError;
                            break;
                        case MessageSeverity.FatalError:
                            message.ID = msgIDFatalError;
                            break;
                        // Severities outside the four known values report with the error ID.
                        default:
                            message.ID = msgIDError;
                            break;
                    }
                    // The closing parameters replace the ones passed to BeginScope, and a null
                    // passed here is stored unchanged.
                    message.Parameters = parameters;
                    _scopeStack.Peek().Add(message);
                    OnReportChanged(ConversionReportChangedAction.Change, iChangeIndex, originalmessage);
                }
                else
                    OnReportChanged(ConversionReportChangedAction.Remove, iChangeIndex, originalmessage);
            }
        }

        /// <summary>
        /// Adds a message.
        /// </summary>
        /// <param name="message">Message to add.</param>
        public void AddMessage(ConversionMessage message)
        {
            // Options may remap severity per message ID; mapping to None suppresses the message
            // entirely.
            if (Options != null)
            {
                message.Severity =
                    Options.MessageOptions.GetMessageSeverity(message.ID, message.Severity);
            }

            if (message.Severity != MessageSeverity.None)
            {
                // Duplicates are matched by ConversionMessage equality within the current scope
                // only; the same message may still appear in another scope.
                if (_scopeStack.Peek().FirstOrDefault(
                     msg => msg == message) == null)
                {
                    _scopeStack.Peek().Add(message);
                    // GetChangeIndex(false) is called after the add, so the last element of each
                    // level gives the new message's path.
                    OnReportChanged(
                        ConversionReportChangedAction.Add, GetChangeIndex(false), message);
                }
            }
        }

        /// <summary>
        /// Adds a message.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="messageID">Message to add.</param>
        /// <param name="parameters">Message parameters.</param>
        public void AddMessage(MessageSeverity severity, MessageID messageID, params object[] parameters)
        {
            if (parameters == null)
                parameters = new object[] { };

            ConversionMessage message = new ConversionMessage
                {
                    Severity = severity,
                    ID       = messageID,
                    Parameters = parameters
                };

            AddMessage(message);
        }

        /// <summary>
        /// Processes an exception.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="msgID">The message ID.</param>
        /// <param name="parameters">The parameters.</param>
        public void ProcessException(Exception ex, MessageSeverity severity, MessageID msgID, params object[] parameters)
        {
            // A ConversionException carries its own severity, ID and parameters, which take
            // precedence over the caller's arguments.
            ConversionException convEx = ex as ConversionException;
            if (convEx != null)
                AddMessage(convEx.Severity, convEx.MessageID, convEx.Parameters);
            else
            {
                if (parameters == null)
                    parameters = new object[] { };

                AddMessage(severity, msgID, parameters);
            }
        }

        /// <summary>
        /// Saves the report to a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="reportXmlWriter">The report XML writer.</param>
        public static void SaveReportToFile(
            string filePath, CultureInfo cultureInfo, ReportXmlWriter reportXmlWriter)
        {
            // A path without an extension is treated as ".txt", which selects the "txt" stylesheet
            // folder.
            string extension = Path.GetExtension(filePath).ToLower();
            if (string.IsNullOrEmpty(extension))
                extension = ".txt";

            if (extension == ".xml")
            {
                SaveReportFileXml(filePath, cultureInfo, reportXmlWriter);
            }
            else
            {
                // Substring(1) drops the leading dot, so ".html" selects the "html" folder under
                // LvConvReportFiles.
                SaveReportFileTransformed(filePath, cultureInfo, extension.Substring(1), reportXmlWriter);
            }
        }

        public delegate void ReportXmlWriter(XmlTextWriter writer, CultureInfo cultureInfo);

        public void WriteMessagesToXml(XmlTextWriter writer, CultureInfo cultureInfo)
        {
            foreach (ConversionMessage msg in Messages)
            {
                msg.WriteXml(writer, cultureInfo);
            }
        }

        /// <summary>
        /// Saves the report file XML.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="reportXmlWriter">The report XML writer.</param>
        protected static void SaveReportFileXml(string filePath, CultureInfo cultureInfo, ReportXmlWriter reportXmlWriter)
        {
            // The stylesheet and its files are copied beside the report, and the processing
            // instruction points at that copy so a browser can render the XML directly.
            string reportFilesSource = Path.Combine(GetReportFilesSource("xml"), "files");
            string reportFilesDestination = Path.Combine(Path.GetDirectoryName(filePath), "files");

            string xsltFilePath = Path.Combine(reportFilesDestination, "LvConvReport.xslt");

            Dictionary<string, string> procInstructions = new Dictionary<string, string>();
            procInstructions.Add("xml", "version='1.0'");
            procInstructions.Add("xml-stylesheet", "type='text/xsl' href='" + xsltFilePath + "'");

            GenerateXmlReport(filePath, cultureInfo, procInstructions, reportXmlWriter);

            // Copying runs after the report is written, so a failure here still leaves the XML
            // file in place.
            CopyDependentFiles(reportFilesSource, reportFilesDestination);
        }

        /// <summary>
        /// Saves the report file transformed.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="reportXmlWriter">The report XML writer.</param>
        protected static void SaveReportFileTransformed(
            string filePath,
            CultureInfo cultureInfo,
            string fileType,
            ReportXmlWriter reportXmlWriter)
        {
            // A fixed temp file name means two concurrent transformed saves would write the same
            // file.
            string tempFilePath = Path.Combine(Path.GetTempPath(), "LvConvReport.xml");
            string reportFilesSource = GetReportFilesSource(fileType);
            string xsltFilePath = Path.Combine(reportFilesSource, "ReportTransform.xslt");

            // Each supported output type is a folder holding ReportTransform.xslt; an unknown
            // extension has no folder and is rejected before anything is written.
            if (!Directory.Exists(reportFilesSource))
                throw new InvalidOperationException($"Invalid report type '{fileType}'");

            try
            {
                Dictionary<string, string> procInstructions = new Dictionary<string, string>();
                GenerateXmlReport(tempFilePath, cultureInfo, procInstructions, reportXmlWriter);

                XslCompiledTransform transform = new XslCompiledTransform();
                transform.Load(xsltFilePath);
                transform.Transform(tempFilePath, filePath);
            }
            finally
            {
                // The temp XML is deleted whether or not the transform succeeds.
                File.Delete(tempFilePath);
            }
        }

        /// <summary>
        /// Generates the XML report.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="cultureInfo">The culture information.</param>
        /// <param name="procInstructions">The proc instructions.</param>
        /// <param name="reportXmlWriter">The report XML writer.</param>
        protected static void GenerateXmlReport(
            string filePath,
            CultureInfo cultureInfo,
            Dictionary<string, string> procInstructions,
            ReportXmlWriter reportXmlWriter)
        {
            // With no culture given, the current UI culture is used for formatting messages.
            if (cultureInfo == null)
                cultureInfo = Thread.CurrentThread.CurrentUICulture;

            FileStream fileStream = null;
            XmlTextWriter xmlTextWriter = null;

            try
            {
                fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                // Writes UTF-16; the caller's processing instructions are written before the root
                // element.
                xmlTextWriter = new XmlTextWriter(fileStream, System.Text.Encoding.Unicode);

                foreach (string key in procInstructions.Keys)
                {
                    xmlTextWriter.WriteProcessingInstruction(key, procInstructions[key]);
                }

                xmlTextWriter.WriteStartElement("lvconverterreport");

                // The resource title is rebranded by replacing the default brand name with the
                // configured one.
                xmlTextWriter.WriteElementString(
                    "title", Properties.Resources.IDS_TitleConversionReport.Replace(
                    ConverterConfig.DefaultBrandName, ConverterConfig.BrandName));

                {
                    xmlTextWriter.WriteStartElement("body");

                    // The callback writes the body content; WriteMessagesToXml is one such writer.
                    reportXmlWriter(xmlTextWriter, cultureInfo);

                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteEndElement();
            }
            finally
            {
                // The writer is closed before the stream it wraps so buffered output is flushed
                // first.
                if (xmlTextWriter != null)
                    xmlTextWriter.Close();
                
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Gets the report files source.
        /// </summary>
        /// <param name="reportType">Type of the report.</param>
        /// <returns>Source directory with the report files</returns>
        protected static string GetReportFilesSource(string reportType)
        {
            // Report files are looked up next to the executing assembly, not in the working
            // directory.
            return Path.Combine(
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "LvConvReportFiles"),
                reportType);
        }

        /// <summary>
        /// Copies the dependent files.
        /// </summary>
        /// <param name="srcFolderPath">The source folder path.</param>
        /// <param name="dstFolderPath">The destination folder path.</param>
        protected static void CopyDependentFiles(string srcFolderPath, string dstFolderPath)
        {
            if (!Directory.Exists(dstFolderPath))
                Directory.CreateDirectory(dstFolderPath);

            DirectoryInfo source = new DirectoryInfo(srcFolderPath);
            // Only top-level files are copied, and existing files in the destination are
            // overwritten.
            foreach (FileInfo srcFileInfo in source.GetFiles())
            {
                string dstFilePath = Path.Combine(dstFolderPath, srcFileInfo.Name);
                File.Copy(srcFileInfo.FullName, dstFilePath, true);
            }
        }

        /// <summary>
        /// Event raised when conversion report change.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="index">Index.</param>
        /// <param name="message">The message.</param>
        protected virtual void OnReportChanged(
            ConversionReportChangedAction action, int[] index, ConversionMessage message)
        {
            // ReportChanged is read twice here, so a handler removed from another thread between
            // the check and the call could make it null.
            if (ReportChanged != null)
                ReportChanged(this, new ConversionReportChangedEventArgs(action, index, message));
        }

        /// <summary>
        /// Gets the index of change.
        /// </summary>
        /// <param name="bIgnoreTop">if set to <c>true</c> [b ignore top].</param>
        /// <returns>index of change.</returns>
        protected int[] GetChangeIndex(bool bIgnoreTop)
        {
            List<int> iChangeIndex = new List<int>();
            // Stack enumeration runs from top to bottom, so Insert(0) builds the path from root to
            // leaf; each level points at its last element.
            foreach (ObservableCollection<ConversionMessage> messages in _scopeStack)
            {
                if (!bIgnoreTop || messages != _scopeStack.Peek())
                    iChangeIndex.Insert(0, messages.Count - 1);
            }

            return iChangeIndex.ToArray();
        }

        #endregion
    }

    /// <summary>
    /// Class for EventArgs used for report changed notification.
    /// </summary>
    [Serializable]
    public class ConversionReportChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionReportChangedEventArgs"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="index">The index.</param>
        /// <param name="message">The message.</param>
        public ConversionReportChangedEventArgs(
            ConversionReportChangedAction action,
            int[] index,
            ConversionMessage message)
        {
            this.Action = action; this.Index = index; this.Message = message;
        }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public ConversionReportChangedAction Action
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the zero based index of report message.
        /// </summary>
        /// <value>The index.</value>
        public int[] Index
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the conversion message.
        /// </summary>
        /// <value>The message.</value>
        public ConversionMessage Message
        {
            get;
            set;
        }
    }
}
