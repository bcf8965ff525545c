using System;

namespace Ralbevel.Registration.RegSys4
{
    /// <summary>
    /// An error of the EMRegSys44 licence engine, carrying the engine's message.
    /// </summary>
    public class RegSys4Exception : Exception
    {
        public RegSys4Exception(string message)
            : base(message)
        {
        }

        public static RegSys4Exception GetRegSys4Error(string message)
        {
            return new RegSys4Exception(message);
        }
    }
}
