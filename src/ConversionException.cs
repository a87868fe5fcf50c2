using System;

namespace LvConverter
{
    /// <summary>
    /// An exception that carries its own report message: ConversionReport.ProcessException
    /// reports Severity, MessageID and Parameters instead of the catcher's message.
    /// </summary>
    public class ConversionException : Exception
    {
        protected ConversionException(MessageSeverity severity, Exception innerException, MessageID messageID, params object[] parameters)
            : base(new ConversionMessage { Severity = severity, ID = messageID, Parameters = parameters }.GetText(null), innerException)
        {
            Severity = severity;
            MessageID = messageID;
            Parameters = parameters;
        }

        public MessageSeverity Severity { get; private set; }

        public MessageID MessageID { get; private set; }

        public object[] Parameters { get; private set; }
    }

    /// <summary>
    /// The .uld could not be written: a fatal error, so ConvertToUld returns false.
    /// </summary>
    public class UldWriteException : ConversionException
    {
        public UldWriteException(Exception innerException, MessageID messageID, params object[] parameters)
            : base(MessageSeverity.FatalError, innerException, messageID, parameters)
        {
        }
    }

    /// <summary>
    /// The label has a password and none of Converter.Passwords matches it: a fatal error, so the
    /// label is not converted.
    /// </summary>
    public class NoValidPasswordSpecifiedException : ConversionException
    {
        public NoValidPasswordSpecifiedException()
            : base(MessageSeverity.FatalError, null, MessageID.InvalidPassword)
        {
        }
    }

    /// <summary>
    /// An object, or a kind of data in it, that cannot be converted: an error for that object,
    /// the other objects still convert.
    /// </summary>
    public class ObjectNotSupportedException : ConversionException
    {
        public ObjectNotSupportedException(Exception innerException, MessageID messageID, params object[] parameters)
            : base(MessageSeverity.Error, innerException, messageID, parameters)
        {
        }
    }

    /// <summary>
    /// Object data that cannot be converted: an error for that object. Declared here so that it,
    /// not System.IO.InvalidDataException, is the one the converters throw.
    /// </summary>
    public class InvalidDataException : ConversionException
    {
        public InvalidDataException(Exception innerException, MessageID messageID, params object[] parameters)
            : base(MessageSeverity.Error, innerException, messageID, parameters)
        {
        }
    }
}
