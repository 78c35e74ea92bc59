/*
 * Runs actions on the WPF dispatcher after a delay in milliseconds, either repeatedly or once.
 * Each call builds its own DispatcherTimer, so the ticks run on the thread whose dispatcher was
 * current at the call.
 */
using System;

namespace ArcTraxEditor.Common.Base
{
	/// <summary>
	/// Utility wrapper for Dispatcher Timer
	/// </summary>
	internal static class TimerHelper
	{
		/// <summary>
		/// The caller gets no handle to this timer, so nothing outside can stop the repetition.
		/// </summary>
		public static void SetInterval(double ms, Action proc)
		{
			var t = new System.Windows.Threading.DispatcherTimer() 
				{ Interval = TimeSpan.FromMilliseconds(ms) };
			t.Tick += (o,e) => proc();
			t.Start();
		}

		/// <summary>
		/// Same as SetInterval, but returns the timer so the caller can stop it later.
		/// </summary>
		public static System.Windows.Threading.DispatcherTimer SetIntervalTimer(double ms, Action proc)
		{
			var t = new System.Windows.Threading.DispatcherTimer()
				{ Interval = TimeSpan.FromMilliseconds(ms) };
			t.Tick += (o,e) => proc();
			t.Start();
			return t;
		}

		public static void ExecuteLater(double ms, Action proc)
		{
			var dt = new System.Windows.Threading.DispatcherTimer();
			dt.Interval = TimeSpan.FromMilliseconds(ms);
			dt.Tick += (o, e) =>
			{
				// Stopping before calling proc makes the action run once, even if proc takes
				// longer than the interval.
				dt.Stop();
				proc();
			};
			dt.Start();
		}
	}
}
