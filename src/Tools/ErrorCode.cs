/*
 * Defines numeric result codes for AriesException: zero for success and -1 through -17 for
 * failures. It also holds a table of default messages, looked up through an extension method on
 * int.
 */
using System.Collections.Generic;

namespace VersionConverter.Tools
{
    public static class ErrorCode
    {
        public const int Success = 0;

        public const int WrongFormatError = -1;

        public const int DBError = -2;

        public const int LogicError = -3;

        public const int ServerNotConnectedError = -4;

        public const int UnknownInfoRequestError = -5;

        public const int UnknownActionRequestError = -6;

        public const int UnhandledCommadError = -7;

        public const int TimeOutError = -8;

        public const int UnknownCommandError = -9;

        public const int InfoNotFound = -10;

        public const int UnauthorizedAccess = -11;

        public const int Rejected = -12;

        public const int BProtocolNotConnected = -13;

        public const int ShutdownInProgress = -14;

        public const int CacheRemoved = -15;

        public const int BusinessLogicError = -16;

        public const int Forbidden = -17;

        /// <summary>
        /// As an extension on int, it can be called as
        /// ErrorCode.DBError.GetDefaultMessageForError(). It indexes the table and turns a missing
        /// key into "Unknown error": -2 gives "DB error" and -99 gives "Unknown error".
        /// </summary>
        public static string GetDefaultMessageForError(this int errorCode)
        {
            try
            {
                return DefaultErrorMessage[errorCode];
            }
            catch (KeyNotFoundException)
            {
                return "Unknown error";
            }
        }

        /// <summary>
        /// Static, so every call shares one table. Each constant above has exactly one entry, and a
        /// code added without an entry here falls back to "Unknown error". The initializer uses
        /// Add, so a repeated key would throw when the type is first used.
        /// </summary>
        public static Dictionary<int, string> DefaultErrorMessage = new Dictionary<int, string>
        {
            {Success, "ОК"},
            {WrongFormatError, "Wrong format"},
            {DBError, "DB error"},
            {LogicError, "Internal logic error"},
            {ServerNotConnectedError, "Server not connected"},
            {UnknownInfoRequestError, "Unknown info has requested"},
            {UnknownActionRequestError, "Unknown action has requested"},
            {TimeOutError, "Operation timeout has exceeded"},
            {UnhandledCommadError, "Command was unhadled"},
            {UnknownCommandError, "Unknown command has received"},
            {InfoNotFound, "Can\'t find source for requested info"},
            {UnauthorizedAccess, "User not authorized"},
            {Rejected, "Operation was rejected"},
            {BProtocolNotConnected, "BProtocol not connected"},
            {ShutdownInProgress, "Shutdown in progress"},
            { CacheRemoved , "Cache entry was removed" },
            { BusinessLogicError , "Business logic error" },
            { Forbidden , "No permission for requested action"},
        };
    }
}
