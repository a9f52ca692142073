// Stand-in for the game server's refusals (the Zaltanix game server is not available here): a handler throws it to answer with an error code.
using System;

namespace GameServer
{
    public class CommandException : Exception
    {
        public CommandException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
