/*
 * An ApplicationException subclass that adds no state; its three constructors pass the message and
 * inner exception straight to the base.
 */
using System;

namespace SyteVia.Common
{
    public class VistaUtilityException : ApplicationException
    {
        public VistaUtilityException()
        {
        }

        public VistaUtilityException(string message)
            : base(message)
        {
        }

        public VistaUtilityException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
