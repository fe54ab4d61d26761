/*
 * Exception that carries a numeric code from ErrorCode and a free-text Comments field, alongside
 * the usual message and inner exception.
 */
using System;

namespace VersionConverter.Tools
{
    public class AriesException : Exception
    {
        public int ErrorCode { get; }

        public string Comments { get; set; }

        #region Constructors

        /// <summary>
        /// Uses the default text for the code: AriesException(-1) gets "Wrong format", and an
        /// unlisted code such as 99 gets "Unknown error". Comments starts empty.
        /// </summary>
        public AriesException(int errorCode)
            : this(errorCode, VersionConverter.Tools.ErrorCode.GetDefaultMessageForError(errorCode), string.Empty,
                null)
        {
        }

        public AriesException(
            int errorCode,
            string message)
            : this(errorCode, message, string.Empty, null)
        {
        }

        public AriesException(
            int errorCode,
            string message,
            string comments,
            Exception? innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            Comments = comments;
        }

        #endregion
    }
}
