using System;
using com.ibm.team.foundation.core.resources;

namespace com.ibm.team.foundation.core.status
{
    /// <summary>
    /// Class to encapsulate the status of an operation.
    /// </summary>
    public class Status
    {
        /// <summary>
        /// Creates a new status using the specified severity and message.
        /// </summary>
        /// <param name="severity"> severity of the status </param>
        /// <param name="message"> message of the status</param>
        public Status(Severity severity, String message)
            : this(severity, message, null)
        { }
        // Public constructors

        /// <summary>
        /// Creates a new status using the specified severity, message, 
        /// and exception information.
        /// </summary>
        /// <param name="severity"> severity of the status </param>
        /// <param name="message"> message of the status</param>
        public Status(Severity severity, String message, Exception exception)
        {
            // Severity is not checked here, so any value, including one outside the named members,
            // is stored as given and later shown as "Unknown severity".
            this.Severity = severity;
            Message = message;
            // Exception may be null; both ToString overrides print the literal text "null" in that
            // case.
            Exception = exception;
        }


        // Public Properties and fields

        /// <summary>
        /// Gets the severity of the status.
        /// <seealso cref="com.ibm.team.foundation.core.status.Severity"/>
        /// </summary>
        public Severity Severity { get; protected set; }

        /// <summary>
        /// Gets the message string that describes the status.
        /// </summary>
        public String Message { get; protected set; }

        /// <summary>
        /// Gets the <see cref="Exception"/> containing the details of the status.
        /// </summary>
        public Exception Exception { get; protected set; }


        /// <summary>
        /// An instance of Status representing an <code>OK</code> 
        /// status with no message.
        /// Severity is of type <see cref="com.ibm.team.foundation.core.status.Severity.OK"/>
        /// </summary>
        public static Status OK = new Status(Severity.OK, String.Empty);

        /// <summary>
        /// Gets a string label for the given severity.
        /// </summary>
        /// <param name="severity"> severity to format </param>
        /// <returns> the string label of the severity</returns>
        public static String ToString(Severity severity)
        {
            // Each known severity maps to a localized label from CoreResources, so the text
            // follows the resource culture.
            switch (severity)
            {
                case Severity.ERROR:
                    return CoreResources.Status_error_label;
                case Severity.WARNING:
                    return CoreResources.Status_warning_label;
                case Severity.INFO:
                    return CoreResources.Status_info_label;
                case Severity.OK:
                    return CoreResources.Status_ok_label;
            }
            // This text is reached only for a value with no case above, for example a number cast
            // to Severity, and it is never localized.
            return "Unknown severity";
        }

        /// <summary>
        /// Gets the string summary describing this status.
        /// </summary>
        /// <returns> the string summary of the message and other status fields </returns>
        public override String ToString()
        {
            // Status_summary must accept three arguments in this order: the severity label, the
            // message and the exception text.
            return String.Format(CoreResources.Status_summary, ToString(Severity), Message, Exception==null?"null":Exception.ToString());
        }
    }
    /// <summary>
    /// Status extension that contains a category or lifecycle
    /// of where the status comes from
    /// </summary>
    public class CategoryStatus : Status
    {
        /// <summary>
        /// The category is set only through the constructor, because the property setter is
        /// private.
        /// </summary>
        private String category;

        /// <summary>
        /// Gets the category related to the status of the operation.
        /// </summary>
        public String Category
        {
            get
            {
                return this.category;
            }
            private set
            {
                this.category = value;
            }
        }
        /// <summary>
        /// Constructor for creating a new status with a specified 
        /// category, message and exception information.
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="category"></param>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public CategoryStatus(Severity severity, String category, String message, Exception exception)
            : base(severity, message, exception)
        {
            this.Category = category;
        }
        /// <summary>
        /// Constructor for creating a new status with a 
        /// specified category and message.
        /// </summary>
        /// <param name="severity"></param>
        /// <param name="category"></param>
        /// <param name="message"></param>
        public CategoryStatus(Severity severity, String category, String message)
            : this(severity, category, message, null)
        {
        }

        /// <summary>
        /// Gets the string rendering of the status. 
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Category_Status must accept four arguments: the severity label, the category, the
            // message and the exception text.
            return String.Format(CoreResources.Category_Status, Status.ToString(Severity), Category, Message,this.Exception != null?this.Exception.ToString():"null");
        }
    }
}
