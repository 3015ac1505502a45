using System;
using System.Text;
using com.ibm.team.foundation.ui.util;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A message for the user with its message code, what the user can do about it, why it
    /// happened, and optionally the exception behind it or the help page that tells more.
    /// </summary>
    public class MessageDetails
    {
        public MessageDetails(string message)
            : this(message, null, null, null)
        {
        }

        public MessageDetails(string message, string messageId)
            : this(message, messageId, null, null)
        {
        }

        public MessageDetails(string message, string messageId, string userAction, string userExplanation)
        {
            Message = message;
            MessageId = messageId;
            UserAction = userAction;
            UserExplanation = userExplanation;
        }

        public MessageDetails(string message, string messageId, string userAction, string userExplanation, Exception exception)
            : this(message, messageId, userAction, userExplanation)
        {
            Exception = exception;
        }

        public MessageDetails(string message, string messageId, string userAction, string userExplanation, ProductHelpUtil.HelpPage helpPage)
            : this(message, messageId, userAction, userExplanation)
        {
            HelpPage = helpPage;
        }

        public string Message { get; private set; }

        public string MessageId { get; private set; }

        public string UserAction { get; private set; }

        public string UserExplanation { get; private set; }

        public Exception Exception { get; private set; }

        public ProductHelpUtil.HelpPage? HelpPage { get; private set; }

        /// <summary>
        /// The explanation, the user action, and the exception's messages, a paragraph each; empty when there are none.
        /// </summary>
        public string Details
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                Append(sb, UserExplanation);
                Append(sb, UserAction);
                for (Exception e = Exception; e != null; e = e.InnerException)
                {
                    Append(sb, e.Message);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The message, led by its message code when it has one.
        /// </summary>
        public override string ToString()
        {
            return String.IsNullOrEmpty(MessageId) ? Message : MessageId + ": " + Message;
        }

        private static void Append(StringBuilder sb, string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }
            if (sb.Length > 0)
            {
                sb.Append(Environment.NewLine).Append(Environment.NewLine);
            }
            sb.Append(text);
        }
    }
}
