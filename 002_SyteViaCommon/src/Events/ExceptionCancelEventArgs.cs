using System;

namespace SyteVia.Common.Events
{
	/// <summary>
	/// Provides data for cancelable exception event handlers.
	/// </summary>
	public class ExceptionCancelEventArgs : ExceptionEventArgs
	{
		/// <summary>
		/// Defaults to false, so handlers must opt in to cancelling the action.
		/// </summary>
		bool cancel;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public ExceptionCancelEventArgs() : base() { }
		/// <summary>
		/// Initializes a new instance of an ExceptionCancelEventArgs
		/// </summary>
		/// <param name="ex">An exception to encapsulate</param>
		public ExceptionCancelEventArgs(Exception ex) : base(ex) { }
		/// <summary>
		/// Initializes a new instance of an ExceptionCancelEventArgs
		/// </summary>
		/// <param name="ex">An exception to encapsulate</param>
		/// <param name="cancel">Will set the Cancel property</param>
		public ExceptionCancelEventArgs(Exception ex, bool cancel) : base (ex) { Cancel = cancel; }

		/// <summary>
		/// Get or sets a flag to cancel the impending action that triggered the event.
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
