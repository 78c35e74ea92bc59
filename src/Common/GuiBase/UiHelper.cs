/*
 * Collects WPF helpers. The design-mode checks throw when a member is called in the wrong mode.
 * The pointer helpers find tagged elements under the mouse and test whether the pointer lies
 * inside an element. Other helpers map a bool to a visibility and run actions on the thread pool.
 * A reusable hold timer runs one pending action after a fixed delay, and each new request restarts
 * the wait.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ArcTraxEditor.Common.GuiBase
{
	/// <summary>
	/// EnvironmentHelper
	/// </summary>
	internal static class Envs
	{
		/// <summary>
		/// A new DependencyObject is asked each time, so the answer comes from the property's
		/// default value for the running host rather than from any particular element.
		/// </summary>
		public static bool RunsOnDesignMode { get => System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
		public static bool IsDesignMode { get => System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject()); }
		public static bool RunsOnApplication { get => !RunsOnDesignMode; }

		public static void EnsureRuntimeCall(
			object obj,
			[System.Runtime.CompilerServices.CallerMemberName]
			string procName = null
		)
		{
			if (RunsOnDesignMode)
			{
				// CallerMemberName fills procName with the calling member's name, so the message
				// names the member that was called at the wrong time.
				throw new Exception($"{obj.GetType()}, {procName} isn't designed to be called in design time");
			}
		}

		public static void EnsureDesignTimeCall(
			object obj,
			[System.Runtime.CompilerServices.CallerMemberName]
			string procName = null
		)
		{
			if (RunsOnApplication)
			{
				throw new Exception($"{obj.GetType()}, {procName} isn't designed to be called in runtime");
			}
		}

		public static void EnsureDesignTimeCall(
			[System.Runtime.CompilerServices.CallerMemberName]
			string procName = null
		)
		{
			if (RunsOnApplication)
			{
				throw new Exception($"{procName} isn't designed to be called in runtime");
			}
		}
	}

	/// <summary>
	/// UI utilities, for example evaluating input devices
	/// </summary>
	internal static class UiHelper
	{
		/// <summary>
		/// Extension for any object; returns null when o is not a FrameworkElement or its
		/// DataContext is not a T.
		/// </summary>
		public static T GetDataContextAs<T>(this Object o) where T : class
		{
			var fe = o as FrameworkElement;
			if (fe == null) return null;
			return fe.DataContext as T;
		}

		public static Visibility BoolToVisibility(bool b)
		{
			return b ? Visibility.Visible : Visibility.Collapsed;
		}

		public static async Task RunAsync(Action proc)
		{
			await Task.Run(() => proc());
		}

		/// <summary>
		/// As an async void method it cannot be awaited, and an exception from proc is raised on
		/// the captured synchronization context instead of being returned to the caller.
		/// </summary>
		public static async void RunAsyncNoWait(Action proc)
		{
			await Task.Run(() => proc());
		}

		public static FrameworkElement FindTaggedElementUnderPointer(
			MouseEventArgs e, UIElement root, string tag)
		{
			FrameworkElement foundElement = null;
			var pos = e.GetPosition(root);

			// The filter callback stops the walk at the first hit-test-visible FrameworkElement
			// whose Tag matches. The result callback just continues, so the match comes from the
			// filter rather than from the usual topmost hit.
			VisualTreeHelper.HitTest(root,
				(DependencyObject obj) =>
				{
					var element = obj as FrameworkElement;
					// Tag as string yields null for tags that are not strings, so a null tag
					// argument matches elements without a string Tag.
					if (element != null && element.Tag as string == tag && element.IsHitTestVisible)
					{
						foundElement = element;
						return HitTestFilterBehavior.Stop;
					}
					return HitTestFilterBehavior.Continue;
				},
				(HitTestResult result) => HitTestResultBehavior.Continue,
				new PointHitTestParameters(pos));

			return foundElement;
		}

		// Touch and pen are treated just like mouse

		public static bool IsPrimaryButtonDown(MouseButtonEventArgs e)
		{
			return e.LeftButton == MouseButtonState.Pressed;
		}

		/// <summary>
		/// Tests the pointer against the element's own box from (0, 0) to (ActualWidth,
		/// ActualHeight). For a 100 by 40 element, a pointer at (120, 10) is outside. o must be a
		/// FrameworkElement.
		/// </summary>
		public static bool IsPointerInCaptureOwner(object o, MouseEventArgs e)
		{
			var fe = o as FrameworkElement;
			var pos = e.GetPosition(fe);
			var rect = new Rect(0, 0, fe.ActualWidth, fe.ActualHeight);
			return rect.Contains(pos);
		}

		public static void SetCursor(Cursor cursor)
		{
			Mouse.SetCursor(cursor);
		}

		public static Point GetPosition(MouseEventArgs e, UIElement ui)
		{
			return e.GetPosition(ui);
		}
	}

	/// <summary>
	/// Runs an action once after timeMs. A new StartHoldTimer replaces any pending action and
	/// restarts the wait, so only the latest request fires.
	/// </summary>
	internal class UiTouchHoldHelper
	{
		System.Windows.Threading.DispatcherTimer timer;
		Action timerProc;

		public UiTouchHoldHelper(int timeMs)
		{
			timer = new System.Windows.Threading.DispatcherTimer();
			timer.Interval = TimeSpan.FromMilliseconds(timeMs);
			timer.Tick += Timer_Tick;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Stopping first limits each StartHoldTimer call to one run; clearing timerProc then
			// releases the action.
			timer.Stop();

			timerProc?.Invoke();
			timerProc = null;
		}

		public void StartHoldTimer(Action proc)
		{
			timerProc = proc;
			// Stop followed by Start resets the elapsed time, so the full interval counts from
			// this call.
			timer.Stop();
			timer.Start();
		}
	}
}
