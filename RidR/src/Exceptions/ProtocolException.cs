/*
 * Exception that every protocol Read helper throws when a command's words or follow-up lines
 * cannot be parsed; it always carries one fixed message.
 */
using System;
using System.Runtime.Serialization;

namespace RidR.Exceptions
{
    [Serializable()]
    class ProtocolException : Exception
    {
        internal ProtocolException() : base("Could not interpret the command. The command or argument list was probably not formated correctly")
        {

        }
        /// <summary>
        /// Serialization constructor for the [Serializable] pattern; the base Exception restores
        /// the state.
        /// </summary>
        protected internal ProtocolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
