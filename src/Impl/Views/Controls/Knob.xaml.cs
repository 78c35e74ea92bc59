/*
 * Implements a rotary knob control whose Value changes when the mouse is dragged or, if enabled,
 * the wheel is turned. A drag takes the pointer's offset from where the button went down, scales
 * it by MouseControlDeltaScale and the Minimum to Maximum span, and adds it to the value saved at
 * that moment, so repeated moves do not build up drift. Each Value change, and the Loaded event,
 * recomputes TickPhase from Value and the range through Nums.VMap, for the control template to
 * draw from. TouchOnCommand and TouchOffCommand run on button down and up with
 * TouchCommandParameter. StepCount, when positive, snaps drag and wheel results to evenly spaced
 * steps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ArcTraxEditor.Common.Base;

namespace ArcTraxEditor.Impl.Views.Controls
{
	internal sealed class Knob : Control
	{

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set
			{
				// Only this CLR setter clamps; bindings and direct writes to ValueProperty reach
				// the dependency property without passing through it.
				var clampedValue = Nums.Clamp(value, Minimum, Maximum);
				SetValue(ValueProperty, clampedValue);
			}
		}

		public double TickPhase
		{
			get { return (double)GetValue(TickPhaseProperty); }
			set { SetValue(TickPhaseProperty, value); }
		}

		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Knob), new PropertyMetadata(0d));
		public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Knob), new PropertyMetadata(1d));
		/// <summary>
		/// Value binds two-way by default and calls OnPrimaryPropertyChanged on every change, which
		/// refreshes TickPhase; the default 0.5 sits mid-way in the default range 0 to 1.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Knob), new FrameworkPropertyMetadata(0.5, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPrimaryPropertyChanged));
		public static readonly DependencyProperty TickPhaseProperty = DependencyProperty.Register("TickPhase", typeof(double), typeof(Knob), new PropertyMetadata(0.0));

		public KnobDragOrientation DragOrientation
		{
			get { return (KnobDragOrientation)GetValue(DragOrientationProperty); }
			set { SetValue(DragOrientationProperty, value); }
		}

		public bool CanControlWithWheel
		{
			get { return (bool)GetValue(CanControlWithWheelProperty); }
			set { SetValue(CanControlWithWheelProperty, value); }
		}

		public double MouseControlDeltaScale
		{
			get { return (double)GetValue(MouseControlDeltaScaleProperty); }
			set { SetValue(MouseControlDeltaScaleProperty, value); }
		}

		public bool BackgroundDragMode
		{
			get { return (bool)GetValue(BackgroundDragModeProperty); }
			set { SetValue(BackgroundDragModeProperty, value); }
		}

		public Object TouchCommandParameter
		{
			get { return GetValue(TouchCommandParameterProperty); }
			set { SetValue(TouchCommandParameterProperty, value); }
		}

		public ICommand TouchOnCommand
		{
			get { return (ICommand)GetValue(TouchOnCommandProperty); }
			set { SetValue(TouchOnCommandProperty, value); }
		}

		public ICommand TouchOffCommand
		{
			get { return (ICommand)GetValue(TouchOffCommandProperty); }
			set { SetValue(TouchOffCommandProperty, value); }
		}

		public bool DragOnScreenCoord
		{
			get { return (bool)GetValue(DragOnScreenCoordProperty); }
			set { SetValue(DragOnScreenCoordProperty, value); }
		}

		public int StepCount
		{
			get { return (int)GetValue(StepCountProperty); }
			set { SetValue(StepCountProperty, value); }
		}

		public static readonly DependencyProperty DragOrientationProperty = DependencyProperty.Register("DragOrientation", typeof(KnobDragOrientation), typeof(Knob), new PropertyMetadata(KnobDragOrientation.Vertical));
		private static bool CanControlWithWheelDefault = false;
		public static readonly DependencyProperty CanControlWithWheelProperty = DependencyProperty.Register("CanControlWithWheel", typeof(bool), typeof(Knob), new PropertyMetadata(CanControlWithWheelDefault));
		/// <summary>
		/// At 0.008 per pixel, a 125-pixel drag moves the value across the whole Maximum minus
		/// Minimum span.
		/// </summary>
		public static readonly DependencyProperty MouseControlDeltaScaleProperty = DependencyProperty.Register("MouseControlDeltaScale", typeof(double), typeof(Knob), new PropertyMetadata(0.008));
		public static readonly DependencyProperty BackgroundDragModeProperty = DependencyProperty.Register("BackgroundDragMode", typeof(bool), typeof(Knob), new PropertyMetadata(false));
		internal static readonly DependencyProperty TouchCommandParameterProperty = DependencyProperty.Register("TouchCommandParameter", typeof(Object), typeof(Knob), new PropertyMetadata());
		public static readonly DependencyProperty TouchOnCommandProperty = DependencyProperty.Register("TouchOnCommand", typeof(ICommand), typeof(Knob), new PropertyMetadata());
		public static readonly DependencyProperty TouchOffCommandProperty = DependencyProperty.Register("TouchOffCommand", typeof(ICommand), typeof(Knob), new PropertyMetadata());
		public static readonly DependencyProperty DragOnScreenCoordProperty = DependencyProperty.Register("DragOnScreenCoord", typeof(bool), typeof(Knob), new PropertyMetadata(false));

		public static readonly DependencyProperty StepCountProperty = DependencyProperty.Register("StepCount", typeof(int), typeof(Knob), new PropertyMetadata(0));

		private static readonly System.Windows.Media.Brush defaultHighlightBrush = System.Windows.Media.Brushes.Red;

		public static readonly DependencyProperty HilightColorProperty = DependencyProperty.Register("HilightColor", typeof(System.Windows.Media.Brush), typeof(Knob), new PropertyMetadata(defaultHighlightBrush));
		public static readonly DependencyProperty HilightStateProperty = DependencyProperty.Register("HilightState", typeof(bool), typeof(Knob), new PropertyMetadata(false));

		public System.Windows.Media.Brush HilightColor
		{
			get { return (System.Windows.Media.Brush)GetValue(HilightColorProperty); }
			set { SetValue(HilightColorProperty, value); }
		}

		public bool HilightState
		{
			get { return (bool)GetValue(HilightStateProperty); }
			set { SetValue(HilightStateProperty, value); }
		}

		public Knob()
		{
			// Also refreshed on Loaded, because a Value left at its default never fires the change
			// callback.
			this.Loaded += (o, e) => UpdateView();
		}

		private static void OnPrimaryPropertyChanged(object o, DependencyPropertyChangedEventArgs e)
		{
			// The callback is registered only on Knob's ValueProperty and Knob is sealed, so o is
			// a Knob.
			var knob = o as Knob;
			knob.UpdateView();
		}

		private void UpdateView()
		{
			// TickPhase places Value within Minimum to Maximum on a 0 to 1 scale.
			TickPhase = Nums.VMap(Value, Minimum, Maximum, 0, 1, false);
		}

		/// <summary>
		/// This one-argument overload is distinct from DependencyObject.SetValue by signature; it
		/// assigns through the clamping Value setter.
		/// </summary>
		private void SetValue(double newValue)
		{
			if (StepCount > 0)
			{
				// Snaps to the nearest of StepCount steps. Example: range 0 to 10, StepCount 4,
				// newValue 6.7 gives 0.67, times 4 is 2.68, which rounds to 3, and 3/4 maps back
				// to 7.5. Math.Round rounds halves to even, so 2.5 steps becomes 2.
				var neat = Math.Round(Nums.VMap(newValue, Minimum, Maximum, 0, 1, true) * StepCount) / StepCount;
				Value = Nums.VMap(neat, 0, 1, Minimum, Maximum, false);
			} else
			{
				Value = newValue;
			}
		}

		private System.Windows.Point orgMousePos;
		private double orgValue;
		private bool capturing = false;

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			if (TouchOnCommand != null && TouchOnCommand.CanExecute(TouchCommandParameter))
			{
				TouchOnCommand.Execute(TouchCommandParameter);
			}
			// With DragOnScreenCoord, GetPosition(null) measures from the root element instead of
			// from the knob.
			var clickArea = DragOnScreenCoord ? null : this;
			orgMousePos = e.GetPosition(clickArea);
			// The drag origin is saved here, and each move recomputes from it rather than adding
			// increments, so step snapping does not accumulate error.
			orgValue = Value;
			// Capture keeps move and up events coming to the knob while the pointer is outside it.
			this.CaptureMouse();
			capturing = true;
			// Marking the press handled keeps parent elements from acting on it.
			e.Handled = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (capturing)
			{
				var clickArea = DragOnScreenCoord ? null : this;
				var mousePos = e.GetPosition(clickArea);
				double dragAmount = 0;

				var dx = mousePos.X - orgMousePos.X;
				// Screen Y grows downward, so the sign is flipped to make an upward drag positive.
				var dyInv = -(mousePos.Y - orgMousePos.Y);

				if (DragOrientation == KnobDragOrientation.Vertical)
				{
					dragAmount = dyInv;
				}
				else if (DragOrientation == KnobDragOrientation.Horizontal)
				{
					dragAmount = dx;
				}
				else
				{
					// Any other orientation adds both axes; moving 10 right and 10 up counts as
					// 20.
					dragAmount = dx + dyInv;
				}

				// Example: range 0 to 100 and scale 0.008; dragging 50 pixels up adds 50 × 0.008 ×
				// 100 = 40 to the starting value.
				SetValue(orgValue + dragAmount * MouseControlDeltaScale * (Maximum - Minimum));
			}
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);

			// Ends the drag, so later mouse moves no longer change Value.
			this.ReleaseMouseCapture();
			capturing = false;

			if (TouchOffCommand != null && TouchOffCommand.CanExecute(TouchCommandParameter))
			{
				TouchOffCommand.Execute(TouchCommandParameter);
			}
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);

			if (CanControlWithWheel)
			{
				// One wheel notch is 120 delta units. Each notch moves one step when StepCount is
				// set, or otherwise a tenth of the range; with range 0 to 1 and no steps, one
				// notch up adds 0.1.
				var scroll = e.Delta / 120.0;
				var step = StepCount > 0 ? 1.0 / StepCount : 0.1;
				SetValue(Value + scroll * step * (Maximum - Minimum));
				// Handled only when wheel control is on, so otherwise the wheel event still
				// bubbles to parent elements.
				e.Handled = true;
			}
		}
	}
}
