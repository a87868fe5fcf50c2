using System;
using System.Collections.Generic;

namespace LvConverter
{
    /// <summary>
    /// The severity the host wants for given messages; MessageSeverity.None drops a message.
    /// </summary>
    [Serializable]
    public class MessageOptions
    {
        public Dictionary<MessageID, MessageSeverity> Severities { get; } = new Dictionary<MessageID, MessageSeverity>();

        /// <summary>
        /// Returns the severity set for the message, else the one given. A fatal error is never
        /// changed: it is what makes ConvertToUld fail (an unmatched password, an unwritable
        /// .uld), so no option can let such a conversion pass.
        /// </summary>
        public MessageSeverity GetMessageSeverity(MessageID id, MessageSeverity severity)
        {
            MessageSeverity set;
            if (severity != MessageSeverity.FatalError && Severities.TryGetValue(id, out set))
                return set;
            return severity;
        }
    }
}
