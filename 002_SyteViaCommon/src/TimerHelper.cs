#region Using

using System;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

#endregion
namespace SyteVia.Common
{
	/// <summary>
	/// A thread safe timer that automatically  
	/// schedules another call after the first call is done.
	/// </summary>
    public class TimerHelper : IDisposable
    {

		#region Public Events

		/// <summary>
		/// Subscription is lock-free: the handler is read, combined, then swapped in only if no
		/// other thread changed it meanwhile; otherwise the loop retries with the newer value.
		/// </summary>
		public event ElapsedEventHandler Elapsed{
			add
			{
				ElapsedEventHandler HandlerCopy;
				ElapsedEventHandler CurrentHandler = methodCachedElapsed;
				ElapsedEventHandler NewHandler;

				do
				{
					HandlerCopy = CurrentHandler;
					NewHandler = (ElapsedEventHandler) Delegate.Combine(HandlerCopy, value);
				} while ((CurrentHandler = Interlocked.CompareExchange<ElapsedEventHandler> (ref methodCachedElapsed, NewHandler, HandlerCopy)) != HandlerCopy);
			}
			// Same compare-and-swap retry as add, so concurrent unsubscribes are not lost.
			remove{

				ElapsedEventHandler HandlerCopy;
				ElapsedEventHandler CurrentHandler = methodCachedElapsed;
				ElapsedEventHandler RemoveHandler;

				do
				{
					HandlerCopy = CurrentHandler;
					RemoveHandler = (ElapsedEventHandler) Delegate.Remove(HandlerCopy, value);
				} while ((CurrentHandler = Interlocked.CompareExchange<ElapsedEventHandler> (ref methodCachedElapsed, RemoveHandler, HandlerCopy)) != HandlerCopy);				
			}
		}

		#endregion

		#region Private Member Variables

		/// <summary>
		/// The Elapsed event handler to wrap
		/// </summary>
		private ElapsedEventHandler methodCachedElapsed;

		/// <summary>
		/// The timer we wrap for thread safety
		/// </summary>
		private Timer _Timer;

		/// <summary>
		/// If the the timer gets scheduledd to run once, or multiple times.
		/// </summary>
		private bool _AutoReset;

		/// <summary>
		/// If the timer should elapse immediately after it's started.
		/// </summary>
		private bool _ElapseOnStart;

		/// <summary>
		/// The Interval we put on the timer encapsulated as a TimeSpan
		/// </summary>
		private TimeSpan _Interval;

		/// <summary>
		/// An object to perform thread synchronization
		/// </summary>
		private readonly object _SyncLock = new object();

		/// <summary>
		/// The state the timer is in
		/// </summary>
		private TimerStates _TimerState;

		/// <summary>
		/// The last time the timer elapsed.
		/// </summary>
		private DateTime _LastElapsedTime;

		/// <summary>
		/// If the timer is disposed or not.
		/// </summary>
		private bool _IsDisposed = false;

		#endregion

		#region Constructors

		public TimerHelper()
		{

		}

		public TimerHelper(double interval) : this(TimeSpan.FromMilliseconds(interval))
		{
		}

		public TimerHelper(TimeSpan interval)
		{
			this.Interval = interval;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The timer encapsulated.
		/// </summary>
		protected Timer Timer{
			get{
				// Double-checked creation, so concurrent first reads build only one inner timer.
				if (_Timer == null)
					lock (_SyncLock)
						if (_Timer == null)
						{
							_Timer = new Timer();
							// The inner timer never repeats by itself. Timer_Elapsed restarts it
							// after the handler returns, so runs never overlap.
							_Timer.AutoReset = false;
							_Timer.Elapsed += Timer_Elapsed;
						}

				return _Timer;
			}
		}


		/// <summary>
		/// If the timer will elapse multiple times or just once.
		/// If false, you are responsible for restarting it.
		/// </summary>
		public Boolean AutoReset{
			get{
				return _AutoReset;
			}
			set
			{
				_AutoReset = value;
			}
		}

		/// <summary>
		/// Determines if we should run immediately after starting the timer..
		/// </summary>
		public Boolean ElapseOnStart{
			get
			{
				return _ElapseOnStart;
			}
			set{
				_ElapseOnStart = value;
			}
		}

		/// <summary>
		/// The interval we wait in-between elapsing.
		/// </summary>
		public TimeSpan Interval
		{
			get
			{
				// Until an interval is set, this falls back to the inner timer's own interval.
				if (SafeValue.TimeSpanIsNullOrEmpty(_Interval))
					_Interval = TimeSpan.FromMilliseconds(Timer.Interval);

				return _Interval;
			}
			set
			{
				// The inner timer is assigned first. If it rejects the value, _Interval keeps its
				// old value.
				Timer.Interval = value.TotalMilliseconds;
					
				_Interval = value;
			}
		}

		/// <summary>
		/// The lock that manages thread concurrency.
		/// </summary>
		public Object SyncLock{
			get{
				return _SyncLock;
			}
		}

		/// <summary>
		/// The current state under which this timer is running.
		/// </summary>
		public TimerStates TimerState{
			get{
				return this._TimerState;
			}
		}

		/// <summary>
		/// If this timer is Running.
		/// </summary>
		public Boolean IsRunning{
			get{
				// This is a bit test, so Running | Working still counts as running.
				return (TimerState & TimerStates.Running) == TimerStates.Running;
			}
		}
		
		/// <summary>
		/// The last time the timer elapsed.
		/// </summary>
		public DateTime LastElapsedDateTime{
			get{
				return _LastElapsedTime;
			}
		}

		/// <summary>
		/// The next trigger time
		/// </summary>
		public DateTime NextElapsedDateTime{
			get{
				DateTime DateTime = LastElapsedDateTime;

				if (SafeValue.DateTimeIsNullOrEmpty(DateTime))
					return System.DateTime.MinValue;

				if (TimerState == TimerStates.Disabled)
					return System.DateTime.MinValue;

				// For example, a last run at 12:00:00 with a 30 s interval gives 12:00:30.
				return DateTime.Add(Interval);
			}			
		}

		/// <summary>
		/// The timespan left before this timer elapses.
		/// </summary>
		public TimeSpan NextElapsedTimeSpan
		{
			get{
				DateTime DateTime = NextElapsedDateTime;

				if (SafeValue.DateTimeIsNullOrEmpty(DateTime))
					return TimeSpan.Zero;

				if (TimerState == TimerStates.Disabled)
					return TimeSpan.Zero;

				// This is negative once the next run is overdue, for example while the handler is
				// still working.
				return DateTime.Subtract(System.DateTime.Now);
			}
		}
		
		#endregion
		
		#region Start/Stop/Reset Methods

		/// <summary>
		/// Start the timer.
		/// </summary>
		public void Start(){
            lock (SyncLock)
            {
                if (!Timer.Enabled)
                    Timer.Start();

                _TimerState = TimerStates.Running;

                // The handler runs at once on the caller's thread while SyncLock is held. The lock
                // is re-entrant, so the handler may still take it.
                if (ElapseOnStart && methodCachedElapsed != null)
                    Timer_Elapsed(this, null);
            }
		}

		/// <summary>
		/// Stop the Timer from running.
		/// </summary>
		public void Stop(){
            lock (SyncLock)
            {
                _TimerState = TimerStates.Disabled;

                if (Timer.Enabled)
                    Timer.Stop();
            }
		}

		/// <summary>
		/// Stop then start the timer with the same interval.
		/// </summary>
		public void Reset(){
			Reset(Interval);
		}

		/// <summary>
		/// Stop, set the interval and start the timer.
		/// </summary>
		/// <param name="newInterval"></param>
		public void Reset(double newInterval){
			Reset(TimeSpan.FromMilliseconds(newInterval));
		}

		/// <summary>
		/// Stop, set the interval and start the timer
		/// </summary>
		/// <param name="newInterval"></param>
		public void Reset(TimeSpan newInterval){
			lock (SyncLock){
				// Stop, the interval change and Start run under one lock, so no tick sees a
				// half-reset timer.
				Stop();

				this.Interval = newInterval;

				Start();
			}
		}
		
		#endregion
		#region Dispose Methods

		/// <summary>
		/// Dispose this timer.
		/// </summary>
		public void Dispose(){
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose this timer.
		/// </summary>
		/// <param name="isDisposing"></param>
		private void Dispose(Boolean isDisposing){
			
			if(_IsDisposed)
				return;
			
			if (isDisposing && _Timer != null)
			{
				_Timer.Dispose();
			}

			_IsDisposed = true;
		}
		
		#endregion
		#region Private Event Handlers

		/// <summary>
		/// Handle the elapsed event and control auto recall.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Timer_Elapsed(Object sender, ElapsedEventArgs e){
			// A tick that races with Stop is dropped here.
			if (TimerState == TimerStates.Disabled)
				return;

			this._LastElapsedTime = DateTime.Now;
			
			if (methodCachedElapsed != null)
			{
				// Working is only set if Stop did not win the race, so a stopped timer stays
				// Disabled.
				lock (SyncLock)
					if (TimerState != TimerStates.Disabled)
						_TimerState = TimerStates.Running | TimerStates.Working;

				try
				{
					methodCachedElapsed(this, e);
				}
				catch (Exception)
				{
					// eat the exception
				}
			}

			// Stop may have been called while the handler ran. In that case the countdown must not
			// be restarted.
			if (TimerState == TimerStates.Disabled)
				return;

			lock (SyncLock)
			{
				// This is re-checked under the lock because Stop can land between the first check
				// and acquiring the lock.
				if (TimerState == TimerStates.Disabled)
					return;

				if (AutoReset)
				{
					Timer.Start();
					// The state clears the Working flag once the handler has finished.
					this._TimerState = TimerStates.Running;
				}
				else
				{
					// In one-shot mode the timer ends Disabled, and Start must be called to run it
					// again.
					_TimerState = TimerStates.Disabled;
				}
			}
		}

		#endregion
		#region Public Enums
		
		/// <summary>
		/// The timer states
		/// </summary>
		public enum TimerStates
		{
			/// <summary>
			/// The values are 0, 1 and 2, so Running | Working is 3 and Disabled has no bits set.
			/// </summary>
			Disabled,
			Running,
			Working
		}
		
		#endregion
    }    
}
