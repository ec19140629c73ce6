using System;

namespace SyteVia.Common.Events
{
	/// <summary>
	/// Provides data for exception event handlers.
	/// </summary>
	public class ExceptionEventArgs : EventArgs
	{
		/// <summary>
		/// The exception is optional; a null value is valid and is reported through HasException.
		/// </summary>
		private Exception exception;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ExceptionEventArgs() { }
		/// <summary>
		/// Initializes a new instance of an ExceptionEventArgs
		/// </summary>
		/// <param name="ex">An exception to encapsulate</param>
		public ExceptionEventArgs(Exception ex) { Exception = ex; }
		/// <summary>
		/// Get or set the exception that pertains to this event's trigger.
		/// </summary>
		public Exception Exception
		{
			get { return exception; }
			set { exception = value; }
		}

		/// <summary>
		/// Gets a flag indicating if this instance references an exception.
		/// </summary>
		public bool HasException
		{
			get { return (exception != null); }
		}
	}
}
