using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Xml;

namespace LvConverter
{
    /// <summary>
    /// One report entry. A scope entry (ConversionReport.BeginScope) holds the messages of its
    /// scope in Messages.
    /// </summary>
    [Serializable]
    public class ConversionMessage
    {
        public MessageSeverity Severity { get; set; }

        public MessageID ID { get; set; }

        public object[] Parameters { get; set; }

        public ObservableCollection<ConversionMessage> Messages { get; } = new ObservableCollection<ConversionMessage>();

        /// <summary>
        /// The text of the message: the resource IDS_Msg&lt;ID&gt; (IDS_&lt;ID&gt; for the one ID
        /// named so) formatted with Parameters; without parameters the text is used as it is.
        /// </summary>
        public string GetText(CultureInfo cultureInfo)
        {
            ResourceManager resources = Properties.Resources.ResourceManager;
            string text = resources.GetString("IDS_Msg" + ID, cultureInfo)
                ?? resources.GetString("IDS_" + ID, cultureInfo) ?? ID.ToString();
            return Parameters != null && Parameters.Length > 0 ? string.Format(cultureInfo, text, Parameters) : text;
        }

        /// <summary>
        /// Writes &lt;message id="ID" severity="Severity" severitytext="..."&gt; holding
        /// &lt;text&gt;, &lt;description&gt; when IDS_Desc&lt;ID&gt; exists, and then the nested
        /// messages as &lt;message&gt; elements of the same form.
        /// </summary>
        public void WriteXml(XmlTextWriter writer, CultureInfo cultureInfo)
        {
            ResourceManager resources = Properties.Resources.ResourceManager;
            writer.WriteStartElement("message");
            writer.WriteAttributeString("id", ID.ToString());
            writer.WriteAttributeString("severity", Severity.ToString());
            writer.WriteAttributeString("severitytext", resources.GetString("IDS_MessageHandling" + Severity, cultureInfo));
            writer.WriteElementString("text", GetText(cultureInfo));
            string description = resources.GetString("IDS_Desc" + ID, cultureInfo);
            if (description != null)
                writer.WriteElementString("description", description);
            foreach (ConversionMessage message in Messages)
                message.WriteXml(writer, cultureInfo);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Messages are equal when severity, ID, parameters and nested messages are; the report
        /// relies on this to drop a repeated message. No parameters and an empty array are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ConversionMessage other = obj as ConversionMessage;
            return !ReferenceEquals(other, null)
                && Severity == other.Severity
                && ID == other.ID
                && (Parameters ?? new object[0]).SequenceEqual(other.Parameters ?? new object[0])
                && Messages.SequenceEqual(other.Messages);
        }

        public override int GetHashCode()
        {
            return ((int)ID * 397) ^ (int)Severity;
        }

        public static bool operator ==(ConversionMessage left, ConversionMessage right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(ConversionMessage left, ConversionMessage right)
        {
            return !(left == right);
        }
    }
}
