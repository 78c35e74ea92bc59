/*
 * Draws a ring segment as a WPF shape: the band between InnerRadius and OuterRadius, swept
 * clockwise from StartAngle to EndAngle. The shape sizes itself to a square twice the outer radius
 * wide, and that square's centre is the pivot for every point. Each of the four dependency
 * properties affects measure and render, so changing one makes WPF read DefiningGeometry again and
 * rebuild the path. The outline is a single closed figure: outer arc, a straight edge inward, the
 * inner arc back, then the closing edge.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ArcTraxEditor.Common.GuiBase
{
	public class ArcShape : Shape
	{
		private static readonly FrameworkPropertyMetadataOptions metadataOptions
			= FrameworkPropertyMetadataOptions.AffectsMeasure
			| FrameworkPropertyMetadataOptions.AffectsRender;
		public static readonly DependencyProperty StartAngleProperty
			= DependencyProperty.Register("StartAngle", typeof(double), typeof(ArcShape),
				new FrameworkPropertyMetadata(0.0, metadataOptions));
		public static readonly DependencyProperty EndAngleProperty
			= DependencyProperty.Register("EndAngle", typeof(double), typeof(ArcShape),
				new FrameworkPropertyMetadata(0.0, metadataOptions));
		public static readonly DependencyProperty OuterRadiusProperty
			= DependencyProperty.Register("OuterRadius", typeof(double), typeof(ArcShape),
				new FrameworkPropertyMetadata(0.0, metadataOptions));
		public static readonly DependencyProperty InnerRadiusProperty
			= DependencyProperty.Register("InnerRadius", typeof(double), typeof(ArcShape),
				new FrameworkPropertyMetadata(0.0, metadataOptions));

		public double StartAngle
		{
			get { return (double)GetValue(StartAngleProperty); }
			set { SetValue(StartAngleProperty, value); }
		}

		public double EndAngle
		{
			get { return (double)GetValue(EndAngleProperty); }
			set { SetValue(EndAngleProperty, value); }
		}

		public double OuterRadius
		{
			get { return (double)GetValue(OuterRadiusProperty); }
			set { SetValue(OuterRadiusProperty, value); }
		}

		public double InnerRadius
		{
			get { return (double)GetValue(InnerRadiusProperty); }
			set { SetValue(InnerRadiusProperty, value); }
		}

		/// <summary>
		/// r is the angle in radians and d the distance from the centre, which sits at
		/// (OuterRadius, OuterRadius). Example: with OuterRadius 50, r = 0 and d = 30, the point is
		/// (80, 50).
		/// </summary>
		Point CalcPolarPoint(double r, double d)
		{
			var orig = OuterRadius;
			return new Point(orig + (Math.Cos(r) * d), orig + (Math.Sin(r) * d));
		}

		protected override Geometry DefiningGeometry
		{
			get
			{
				System.Windows.Media.PathGeometry geometry;
				System.Windows.Media.PathFigure arc;
				System.Windows.Media.ArcSegment arcSegOuter;
				System.Windows.Media.LineSegment lnSeg;
				System.Windows.Media.ArcSegment arcSegInner;

				// Keeping the box equal to the circle's bounding square makes the centre used by
				// CalcPolarPoint line up with the element.
				this.Width = OuterRadius * 2;
				this.Height = OuterRadius * 2;

				// The 90-degree shift moves angle 0 to the top, because screen Y grows downward:
				// -90 degrees gives cos 0 and sin -1, a point straight above the centre.
				var stRad = Common.Base.Nums.DegToRad(StartAngle - 90);
				var endRad = Common.Base.Nums.DegToRad(EndAngle - 90);

				var startPointOuter = CalcPolarPoint(stRad, OuterRadius);
				var endPointOuter = CalcPolarPoint(endRad, OuterRadius);
				// The inner points are swapped, with the inner start at the end angle, because the
				// outline comes back along the inner arc after going out along the outer one.
				var startPointInner = CalcPolarPoint(endRad, InnerRadius);
				var endPointInner = CalcPolarPoint(stRad, InnerRadius);

				arc = new System.Windows.Media.PathFigure();
				arc.IsClosed = true;

				// Without IsLargeArc, WPF takes the shorter of the two arcs through the same
				// endpoints. Example: 0 to 270 degrees spans 3π/2, which is more than π, so the
				// long way round is drawn.
				bool isLargeArc = endRad - stRad > Math.PI;

				// External arc
				arc.StartPoint = startPointOuter;
				arcSegOuter = new System.Windows.Media.ArcSegment();
				arcSegOuter.Point = endPointOuter;
				arcSegOuter.IsLargeArc = isLargeArc;
				arcSegOuter.Size = new Size(OuterRadius, OuterRadius);
				arcSegOuter.SweepDirection = System.Windows.Media.SweepDirection.Clockwise;
				arc.Segments.Add(arcSegOuter);

				// Straight edge from the outer arc's end, inward to the inner radius at the end
				// angle.
				lnSeg = new System.Windows.Media.LineSegment();
				lnSeg.Point = startPointInner;
				arc.Segments.Add(lnSeg);

				arcSegInner = new System.Windows.Media.ArcSegment();
                arcSegInner.Point = endPointInner;
				arcSegInner.IsLargeArc = isLargeArc;
				arcSegInner.Size = new Size(InnerRadius, InnerRadius);
				// The inner arc runs counterclockwise back to the start angle; IsClosed then adds
				// the last edge out to the outer start point.
				arcSegInner.SweepDirection = System.Windows.Media.SweepDirection.Counterclockwise;
				arc.Segments.Add(arcSegInner);

				geometry = new System.Windows.Media.PathGeometry();
				geometry.Figures.Add(arc);

				return geometry;
			}
		}
	}
}
