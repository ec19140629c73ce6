/*
 * Tells single left clicks from double left clicks using a WinForms Timer that ticks every 100 ms.
 * The owner routes the control's MouseDown to Control_MouseDown. The first press starts the timer,
 * and a later press before the counted time reaches SystemInformation.DoubleClickTime marks a
 * double click. Once the count reaches that time, the timer stops and DoubleClicked or
 * SingleClicked is raised with the control and the last press. Then the state resets for the next
 * press.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyteVia.Common.Client;

namespace SyteVia.Common
{
	public class DoubleClick
	{
		/// <summary>
		/// POINT is a class passed by reference, and [In, Out] copies the native x and y back into
		/// it.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		public static extern bool GetCursorPos([In, Out] POINT pt);

		/// <summary>
		/// Sequential layout keeps x before y, matching the native two-int point.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class POINT
		{
		    public POINT() {
		    }

		    public POINT(int x, int y) {
		        this.x = x;
		        this.y = y;
		    }

		    public int x;
			public int y;
		}

		public event MouseEventHandler DoubleClicked;
		public event MouseEventHandler SingleClicked;

	    private bool isFirstClick = true;
		private bool isDoubleClick;
		/// <summary>
		/// Elapsed time since the first press, counted only in 100 ms tick steps.
		/// </summary>
		private int milliseconds;

		private Timer doubleClickTimer;

		private object control;

		private MouseEventArgs mouseEventArgs;


		private object Control {
		    get {
                return control;
            }
		    set
            {
                control = value;
            }
        }

        private int Milliseconds
		{
			get
			{
				return milliseconds;
            }
			set
			{
				milliseconds = value;
            }
		}

		private bool IsFirstClick
		{
			get
			{
				return isFirstClick;
            }
		    set
		    {
		        isFirstClick = value;
            }
        }

		private bool IsDoubleClick
		{
			get
			{
				return isDoubleClick;
            }
			set
			{
				isDoubleClick = value;
            }
		}

		private MouseEventArgs MouseEventArgs
		{
			get
			{
				return mouseEventArgs;
            }
			set
			{
				mouseEventArgs = value;
            }
		}

		private Timer DoubleClickTimer
		{
			get
			{
				if (doubleClickTimer == null)
				{
				    doubleClickTimer = new Timer();
				    // Example: with a DoubleClickTime of 500, the fifth tick makes Milliseconds
				    // 500 and the decision is made.
				    doubleClickTimer.Interval = 100;
				    doubleClickTimer.Tick += this.DoTimerTick;
                }

				return doubleClickTimer;
			}
		}

		public DoubleClick(object control)
		{
			Control = control;
        }

		public void Control_MouseDown(object sender, MouseEventArgs e)
		{
		    if (e.Button != MouseButtons.Left) {
		        return;
		    }

		    // Replaces the control-relative coordinates in e with the cursor's screen coordinates.
		    var p = new POINT();
		    GetCursorPos(p);

		    MouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, p.x, p.y, e.Delta);

		    // Later presses inside the window only set the flag, so a triple click still raises
		    // one DoubleClicked.
		    if (!IsFirstClick)
		    {
		        if (Milliseconds < SystemInformation.DoubleClickTime)
		        {
		            IsDoubleClick = true;
		        }

		        return;
            }

			IsFirstClick = false;
		    DoubleClickTimer.Start();
        }

		private void OnDoubleClick()
		{
		    if (DoubleClicked == null) {
		        return;
		    }

		    DoubleClicked(Control, MouseEventArgs);
        }

		private void OnMouseClick()
		{
		    if (SingleClicked == null) {
		        return;
		    }

		    SingleClicked(Control, MouseEventArgs);
        }

		private void DoTimerTick(object sender, System.EventArgs e)
		{
            Milliseconds += 100;

            if (Milliseconds < SystemInformation.DoubleClickTime)
            {
                return;
            }

            DoubleClickTimer.Stop();

            if (IsDoubleClick)
            {
                OnDoubleClick();
            }
            else
            {
                OnMouseClick();
            }

            // Resets the cycle so the next press restarts the timer.
            IsFirstClick = true;
            IsDoubleClick = false;
            Milliseconds = 0;
        }
    }
}
