/*
 * Draws a WPF arrow through a list of points: a polyline body with rounded corners, a filled head
 * at the last point, an optional dotted stretch at the start, and an invisible wide copy of the
 * body that widens the mouse-hit area. Path geometries and their segment objects are created once
 * and reused. Generate* methods attach figures and size the segment lists from Points.Count, the
 * Configure* methods set every segment's coordinates, and OnRender draws the result. Update
 * re-sizes the segment lists when the number of points changes. Points is shared state: the body
 * rebuild can delete its middle entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UI.Shapes
{
	public sealed class Arrow : FrameworkElement
	{
		#region Dependency properties

		/// <summary>
		/// Head shape inputs: ArrowHeadAngle is passed as the ± angle offset for the two barbs,
		/// ArrowHeadLength is their distance from the tip and is also cut from the body's end, and
		/// ArrowHeadThickness is the distance of the head's middle point.
		/// </summary>
		public static readonly DependencyProperty ArrowHeadAngleProperty =
			DependencyProperty.Register("ArrowHeadAngle",
				typeof(double),
				typeof(Arrow),
				new PropertyMetadata(30.0));

		public static readonly DependencyProperty ArrowHeadLengthProperty =
			DependencyProperty.Register("ArrowHeadLength",
				typeof(double),
				typeof(Arrow),
				new PropertyMetadata(9.0));

		public static readonly DependencyProperty ArrowHeadThicknessProperty =
			DependencyProperty.Register("ArrowHeadThickness",
				typeof(double),
				typeof(Arrow),
				new PropertyMetadata(8.0));

		/// <summary>
		/// The metadata default is null, so the constructor gives each instance its own list. A
		/// null or one-point list makes rendering and Update return without drawing anything.
		/// </summary>
		public static readonly DependencyProperty PointsProperty =
			DependencyProperty.Register("Points",
			typeof(List<Point>),
			typeof(Arrow),
			new PropertyMetadata(null));

		/// <summary>
		/// Used as IsStroked and IsFilled on every body, head and dots segment, so false keeps the
		/// geometry but leaves those strokes and fills off.
		/// </summary>
		public static readonly DependencyProperty IsShowedProperty =
			DependencyProperty.Register("IsShowed",
			typeof(bool),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Options None means changing this property does not itself request a new render. Only
		/// IsShowed, StrokeThickness and the two IsClipped flags use AffectsRender.
		/// </summary>
		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register("Fill",
			typeof(Brush),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
			Brushes.AliceBlue,
			FrameworkPropertyMetadataOptions.None));

		public static readonly DependencyProperty StrokeProperty =
			DependencyProperty.Register("Stroke",
			typeof(Brush),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				Brushes.Beige,
				FrameworkPropertyMetadataOptions.None));

		public static readonly DependencyProperty StrokeThicknessProperty =
			DependencyProperty.Register("StrokeThickness",
			typeof(double),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				1.0,
				FrameworkPropertyMetadataOptions.AffectsRender
			));

		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius",
			typeof(double),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				50.0,
				FrameworkPropertyMetadataOptions.None));

		public static readonly DependencyProperty IsClippedAtStartProperty =
			DependencyProperty.Register("IsClippedAtStart",
			typeof(bool),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty IsClippedAtEndProperty =
			DependencyProperty.Register("IsClippedAtEnd",
			typeof(bool),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty DescriptionProperty =
			DependencyProperty.Register("Description",
			typeof(string),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				string.Empty,
				FrameworkPropertyMetadataOptions.None));

		public static readonly DependencyProperty IsHighlightedProperty =
			DependencyProperty.Register("IsHighlighted",
			typeof(bool),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.None));

		/// <summary>
		/// When true the whole body is drawn with a dot pen, and the separate dots-at-start figure
		/// is not repositioned.
		/// </summary>
		public static readonly DependencyProperty IsDottedProperty =
			DependencyProperty.Register("IsDotted",
			typeof(bool),
			typeof(Arrow),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.None));
		#endregion

		#region Properties

		public double ArrowHeadAngle
		{
			get => (double)GetValue(ArrowHeadAngleProperty);
			set => SetValue(ArrowHeadAngleProperty, value);
		}

		public double ArrowHeadLength
		{
			get => (double)GetValue(ArrowHeadLengthProperty);
			set => SetValue(ArrowHeadLengthProperty, value);
		}

		public double ArrowHeadThickness
		{
			get => (double)GetValue(ArrowHeadThicknessProperty);
			set => SetValue(ArrowHeadThicknessProperty, value);
		}

		public List<Point> Points
		{
			get => (List<Point>)GetValue(PointsProperty);
			set => SetValue(PointsProperty, value);
		}

		public bool IsShowed
		{
			get => (bool)GetValue(IsShowedProperty);
			set => SetValue(IsShowedProperty, value);
		}

		public Brush Fill
		{
			get => (Brush)GetValue(FillProperty);
			set => SetValue(FillProperty, value);
		}

		public Brush Stroke
		{
			get => (Brush)GetValue(StrokeProperty);
			set => SetValue(StrokeProperty, value);
		}

		public double StrokeThickness
		{
			get => (double)GetValue(StrokeThicknessProperty);
			set => SetValue(StrokeThicknessProperty, value);
		}

		public double CornerRadius
		{
			get => (double)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		public bool IsClippedAtStart
		{
			get => (bool)GetValue(IsClippedAtStartProperty);
			set => SetValue(IsClippedAtStartProperty, value);
		}

		public bool IsClippedAtEnd
		{
			get => (bool)GetValue(IsClippedAtEndProperty);
			set => SetValue(IsClippedAtEndProperty, value);
		}

		public string Description
		{
			get => (string)GetValue(DescriptionProperty);
			set => SetValue(DescriptionProperty, value);
		}

		public bool IsHighlighted
		{
			get => (bool)GetValue(IsHighlightedProperty);
			set => SetValue(IsHighlightedProperty, value);
		}

		public bool IsDotted
		{
			get => (bool)GetValue(IsDottedProperty);
			set => SetValue(IsDottedProperty, value);
		}

		/// <summary>
		/// Example: StrokeThickness 1 gives dots 1.5 wide and a dotted start stretch of 10.5.
		/// </summary>
		private double DotsThickness => StrokeThickness * 1.5;

		private double DottedLineLength => DotsThickness * 7;
		#endregion

		#region Private fields

		/// <summary>
		/// Set once by the Generate* methods and never cleared here, so figures are attached to
		/// their geometries only on the first render that has two or more points.
		/// </summary>
		private bool _isMainGeometryGenerated;

		private bool _isBackgroundGeometryGenerated;

		private bool _isDotsAtStartGeometryGenerated;

		/// <summary>
		/// Main model of visual representation of the arrow.
		/// </summary>
		private readonly PathGeometry _mainArrowBodyPathGeometry;
		/// <summary>
		/// The head figure always holds these same three segments. With the figure closed, they
		/// form a four-corner shape: tip, barb, middle point, other barb, then back to the tip.
		/// </summary>
		private readonly PathGeometry _mainArrowHeadPathGeometry;
		private readonly PathFigure _mainArrowBodyPathFigure;
		private readonly PathFigure _mainArrowHeadPathFigure;
		private readonly LineSegment _mainArrowHeadLineSegment1;
		private readonly LineSegment _mainArrowHeadLineSegment2;
		private readonly LineSegment _mainArrowHeadLineSegment3;
		/// <summary>
		/// Path geometry which is an exact copy of <see cref="_mainArrowBodyPathGeometry"/>.
		/// </summary>
		private readonly PathGeometry _backgroundPathGeometry;
		/// <summary>
		/// Receives the same segment types and the same coordinates as _mainArrowBodyPathFigure.
		/// Its start point is not moved by ConfigureDotsAtStart, so it always covers the full body.
		/// </summary>
		private readonly PathFigure _backgroundArrowBodyPathFigure;
		/// <summary>
		/// A single line segment that draws the dotted piece replacing the first part of the body
		/// when IsClippedAtStart is set.
		/// </summary>
		private readonly PathGeometry _dotsAtStartPathGeometry;
		private readonly PathFigure _dotsAtStartPathFigure;
		#endregion

		/// <summary>
		/// The minimal distance (in Y-axis only) between starting and ending points of the arrow. If this distance 
		/// is smaller than this constant then all intermediate points are dropped and the arrow becomes simple line.
		/// </summary>
		private const double MinimalStartEndPointsYAxisDistance = 10;

		/// <summary>
		/// Only builds empty geometry objects. Figures and segments are attached lazily in
		/// OnRender, because their layout depends on Points.
		/// </summary>
		public Arrow()
		{
			_mainArrowBodyPathGeometry = new PathGeometry();
			_mainArrowHeadPathGeometry = new PathGeometry();
			_mainArrowBodyPathFigure = new PathFigure();
			_mainArrowHeadPathFigure = new PathFigure();
			_mainArrowHeadLineSegment1 = new LineSegment();
			_mainArrowHeadLineSegment2 = new LineSegment();
			_mainArrowHeadLineSegment3 = new LineSegment();
			_backgroundPathGeometry = new PathGeometry();
			_backgroundArrowBodyPathFigure = new PathFigure();
			_dotsAtStartPathGeometry = new PathGeometry();
			_dotsAtStartPathFigure = new PathFigure();
			Points = new List<Point>();
		}

		/// <summary>
		/// Order: lazy generation, then ConfigureSegments recomputes all coordinates from the
		/// current property values, and only then are pens made and geometries drawn. Coordinates
		/// are recomputed on every render, but the number of segments is not. If Points.Count
		/// changes after generation, Update must run first so the segment list matches the count
		/// that the casts in ConfigureArrowBody expect.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			if (Points == null || Points.Count < 2)
			{
				return;
			}

			if (!_isMainGeometryGenerated)
			{
				GenerateMainGeometry();
			}
			if (!_isBackgroundGeometryGenerated)
			{
				GenerateBackgroundGeometry();
			}
			if (!_isDotsAtStartGeometryGenerated)
			{
				GenerateDotsAtStartGeometry();
			}

			ConfigureSegments();

			// A round start cap softens the joint where the solid body meets the dotted start
			// piece. The end cap stays flat at the point where the body meets the head.
			Pen mainArrowPen = new Pen(Stroke, StrokeThickness)
			{
				StartLineCap = IsClippedAtStart ? PenLineCap.Round : PenLineCap.Flat
			};

			Pen backgroundPen = new Pen(Brushes.Transparent, 12) 
			{
				StartLineCap = PenLineCap.Round,
				EndLineCap = PenLineCap.Round,
			};
			
			//Draw background of the next geometry, which in fact is an arrow body representation, but now it is
			//transparent and wide. It is done to handle mouse entering the region near the arrow instead of only
			//exactly on it.
			drawingContext.DrawGeometry(Brushes.Transparent, backgroundPen, _backgroundPathGeometry);

			// The dot pen is DotsThickness wide (StrokeThickness × 1.5) so the round dots stay
			// visible. The head below always uses the solid pen.
			if (IsDotted)
			{
				Pen newArrowBodyPen = new Pen(Stroke, DotsThickness)
				{
					DashCap = PenLineCap.Round,
					DashStyle = DashStyles.Dot,
					StartLineCap = PenLineCap.Round,
					EndLineCap = PenLineCap.Round
				};
				drawingContext.DrawGeometry(Fill, newArrowBodyPen, _mainArrowBodyPathGeometry);
			}
			else
			{
				drawingContext.DrawGeometry(Fill, mainArrowPen, _mainArrowBodyPathGeometry);
			}
			drawingContext.DrawGeometry(Fill, mainArrowPen, _mainArrowHeadPathGeometry);

			// Draws the dots after the body and head, using the positions ConfigureDotsAtStart set
			// during ConfigureSegments above.
			if (IsClippedAtStart)
			{
				Pen dotsAtStartPen = new Pen(Stroke, DotsThickness)
				{
					DashCap = PenLineCap.Round,
					DashStyle = DashStyles.Dot,
					StartLineCap = PenLineCap.Round,
					EndLineCap = PenLineCap.Round
				};
				drawingContext.DrawGeometry(Fill, dotsAtStartPen, _dotsAtStartPathGeometry);
			}
		}

		/// <summary>
		/// Call after points are added or removed. It rebuilds the body segment lists to match the
		/// new count and repositions them. Before the first render the Generated flags are false,
		/// so only the lists are rebuilt here, and coordinates are set later in OnRender.
		/// </summary>
		public void Update()
		{
			if (Points == null || Points.Count < 2)
			{
				return;
			}
			RecreateArrowBodyPathFigureSegments();
			ConfigureSegments();
		}

		/// <summary>
		/// Body and head are positioned before the dots, because ConfigureDotsAtStart reads the
		/// body start and first segment end set by ConfigureArrowBody and then moves the body start
		/// forward.
		/// </summary>
		private void ConfigureSegments()
		{
			if (_isMainGeometryGenerated && _isBackgroundGeometryGenerated)
			{
				ConfigureArrowBody();
				ConfigureArrowHead();
			}
			
			if (IsClippedAtStart && _isDotsAtStartGeometryGenerated)
			{
				ConfigureDotsAtStart();
			}
		}

		/// <summary>
		/// Clears the figures first so the body figure is attached only once. Also rebuilds both
		/// body segment lists, including the background list.
		/// </summary>
		private void GenerateMainGeometry()
		{
			_mainArrowBodyPathGeometry.Figures.Clear();
			RecreateArrowBodyPathFigureSegments();
			_mainArrowHeadPathFigure.Segments.Clear();
			_mainArrowHeadPathFigure.Segments.Add(_mainArrowHeadLineSegment1);
			_mainArrowHeadPathFigure.Segments.Add(_mainArrowHeadLineSegment2);
			_mainArrowHeadPathFigure.Segments.Add(_mainArrowHeadLineSegment3);
			_mainArrowBodyPathGeometry.Figures.Add(_mainArrowBodyPathFigure);
			_mainArrowHeadPathGeometry.Figures.Add(_mainArrowHeadPathFigure);
			_mainArrowBodyPathFigure.IsClosed = false;
			_mainArrowBodyPathFigure.IsFilled = false;
			// The head is closed and filled to make a solid triangle-like shape, while the body
			// stays an open, unfilled polyline.
			_mainArrowHeadPathFigure.IsClosed = true;
			_mainArrowHeadPathFigure.IsFilled = true;
			_isMainGeometryGenerated = true;
		}

		/// <summary>
		/// Calls RecreateArrowBodyPathFigureSegments again. It clears both lists before refilling
		/// them, so running it a second time on the first render leaves the same layout.
		/// </summary>
		private void GenerateBackgroundGeometry()
		{
			_backgroundPathGeometry.Figures.Clear();
			RecreateArrowBodyPathFigureSegments();
			_backgroundPathGeometry.Figures.Add(_backgroundArrowBodyPathFigure);
			_backgroundArrowBodyPathFigure.IsClosed = false;
			_backgroundArrowBodyPathFigure.IsFilled = false;
			_isBackgroundGeometryGenerated = true;
		}

		/// <summary>
		/// The dots figure always has one line segment, whatever the point count.
		/// </summary>
		private void GenerateDotsAtStartGeometry()
		{
			_dotsAtStartPathGeometry.Figures.Clear();
			RecreateDotsAtStartPathFigureSegments();
			_dotsAtStartPathGeometry.Figures.Add(_dotsAtStartPathFigure);
			_dotsAtStartPathFigure.IsClosed = false;
			_dotsAtStartPathFigure.IsFilled = false;
			_isDotsAtStartGeometryGenerated = true;
		}

		/// <summary>
		/// Keeps the main and background body lists identical in length and segment type. Both must
		/// be rebuilt together because ConfigureArrowBody indexes them in parallel.
		/// </summary>
		private void RecreateArrowBodyPathFigureSegments()
		{
			_mainArrowBodyPathFigure.Segments.Clear();
			_backgroundArrowBodyPathFigure.Segments.Clear();

			if (Points.Count > 2)
			{
				//Remove all the points excepting first and last if they are close enough in terms of Y-axis.
				double startPointY = Points[0].Y;
				// This changes the caller's Points list: if the first and last Y values differ by
				// 10 or less, every middle point is removed. Example: (0,0),(50,40),(100,5)
				// becomes (0,0),(100,5), a straight line.
				if (Math.Abs(startPointY - Points[^1].Y) <= MinimalStartEndPointsYAxisDistance)
				{
					while (Points.Count != 2)
					{
						Points.RemoveAt(1);
					}
				}
			}

			// Two points give exactly one LineSegment in each figure. The loop runs once.
			if (Points.Count == 2)
			{
				for (int i = 0; i < Points.Count-1; i++)
				{
					_mainArrowBodyPathFigure.Segments.Add(new LineSegment());
					_backgroundArrowBodyPathFigure.Segments.Add(new LineSegment());
				}
				return;
			}
			
			// N points give 2N−3 segments: a line, then an arc plus a line for each middle point.
			// Example N=4: Line, Arc, Line, Arc, Line. The line segments end before each corner,
			// and the arcs round the corners.
			if (Points.Count > 2)
			{
				_mainArrowBodyPathFigure.Segments.Add(new LineSegment());
				_backgroundArrowBodyPathFigure.Segments.Add(new LineSegment());
				for (int i = 1; i < Points.Count - 1; i++)
				{
					//Add curve
					_mainArrowBodyPathFigure.Segments.Add(new ArcSegment());
					_backgroundArrowBodyPathFigure.Segments.Add(new ArcSegment());
					//Add next segment of arrow body
					_mainArrowBodyPathFigure.Segments.Add(new LineSegment());
					_backgroundArrowBodyPathFigure.Segments.Add(new LineSegment());
				}
			}

		}

		/// <summary>
		/// Gives the dots figure its single segment. Its coordinates are set in
		/// ConfigureDotsAtStart.
		/// </summary>
		private void RecreateDotsAtStartPathFigureSegments()
		{
			_dotsAtStartPathFigure.Segments.Clear();
			_dotsAtStartPathFigure.Segments.Add(new LineSegment());
		}

		/// <summary>
		/// Sets the same coordinates on the main and background figures. It assumes the segment
		/// layout built by RecreateArrowBodyPathFigureSegments for the current Points.Count, since
		/// each index is cast to LineSegment or ArcSegment.
		/// </summary>
		private void ConfigureArrowBody()
		{
			if (Points == null || Points.Count < 2)
			{
				return;
			}
			//If dotted, start line not from actual start point, but a little bit more forward.
			Point startPoint = IsDotted ?
				GeometryHelper.GetNewPointForShortenedLine(Points[0],
				                             Points[1],
				                             DotsThickness / 2d,
				                             true) : 
				Points[0];

			_mainArrowBodyPathFigure.StartPoint = startPoint;
			_backgroundArrowBodyPathFigure.StartPoint = startPoint;

			// The body stops ArrowHeadLength before the last point, so the solid line ends where
			// the head begins instead of running under the tip.
			Point arrowBodyEndPoint = GeometryHelper.GetNewPointForShortenedLine(Points[^2], 
			                                                                     Points[^1], 
			                                                                     ArrowHeadLength,
			                                                                     false);
			if (Points.Count == 2)
			{
				var lineSegment = (LineSegment)_mainArrowBodyPathFigure.Segments[0];
				lineSegment.IsStroked = IsShowed;
				lineSegment.Point = arrowBodyEndPoint;

				var backgroundLineSegment = (LineSegment)_backgroundArrowBodyPathFigure.Segments[0];
				backgroundLineSegment.IsStroked = IsShowed;
				backgroundLineSegment.Point = arrowBodyEndPoint;
				return;
			}

			if (Points.Count > 2)
			{
				int lineNodeIndex;

				// One pass per corner: for N points, i runs over 0, 2, …, 2N−6, and each pass sets
				// line segment i and arc segment i+1. Example N=4: i=0 uses points 0,1,2 and i=2
				// uses points 1,2,3. The final line segment is set after the loop.
				for (int i = 0; i < 2 * Points.Count - 4; i += 2)
				{
					if (i == 0)
					{
						lineNodeIndex = 0;
					}
					else
					{
						// i/2 is the index of the leg that ends at this corner. The i==0 branch
						// gives the same value.
						lineNodeIndex = i / 2;
					}
					
					Point line1Point1 = Points[lineNodeIndex];
					Point line1Point2 = Points[lineNodeIndex + 1];
					Point line2Point1 = Points[lineNodeIndex + 1];
					Point line2Point2 = Points[lineNodeIndex + 2];
					// The radius is limited to half of the shorter adjacent leg after
					// ArrowHeadLength is subtracted, and floored at 0. Example: CornerRadius 50
					// with legs of 100 and 60 and head length 9 gives min(91,51)/2 = 25.5.
					double cornerRadius = CornerRadius;
					double line1Length = (line1Point1 - line1Point2).Length - ArrowHeadLength;
					double line2Length = (line2Point1 - line2Point2).Length - ArrowHeadLength;
					double cornerRadiusMax = line1Length < line2Length ? line1Length : line2Length;
					cornerRadiusMax /= 2;
					if (cornerRadius > cornerRadiusMax)
					{
						cornerRadius = cornerRadiusMax;
					}
					if (cornerRadius < 0)
					{
						cornerRadius = 0;
					}

					// End of this straight piece: the first leg shortened by cornerRadius at its
					// corner end, with the same false flag used for arrowBodyEndPoint. The arc
					// then starts here.
					Point p1 = GeometryHelper.GetNewPointForShortenedLine(
													                      Points[lineNodeIndex],
													                      Points[lineNodeIndex + 1],
													                      cornerRadius,
													                      false);

					var lineSegment = (LineSegment)_mainArrowBodyPathFigure.Segments[i];
					lineSegment.IsStroked = IsShowed;
					lineSegment.Point = p1;

					var backgroundLineSegment = (LineSegment)_backgroundArrowBodyPathFigure.Segments[i];
					backgroundLineSegment.IsStroked = IsShowed;
					backgroundLineSegment.Point = p1;

					// Both figures get their own ArcSegment set from identical inputs, which keeps
					// the hit area aligned with the visible corner.
					var arcSegment = (ArcSegment)_mainArrowBodyPathFigure.Segments[i + 1];

					SetupArcSegmentAsRoundedCorner(line1Point1,
												   line1Point2,
												   line2Point1,
												   line2Point2,
												   cornerRadius,
												   ref arcSegment);
					
					arcSegment = (ArcSegment)_backgroundArrowBodyPathFigure.Segments[i + 1];

					SetupArcSegmentAsRoundedCorner(line1Point1,
												   line1Point2,
												   line2Point1,
												   line2Point2,
												   cornerRadius,
												   ref arcSegment);
				}

				var lastLineSegment = (LineSegment)_mainArrowBodyPathFigure.Segments[^1];
				lastLineSegment.IsStroked = IsShowed;
				lastLineSegment.Point = arrowBodyEndPoint;

				var lastBackgroundLineSegment = (LineSegment)_backgroundArrowBodyPathFigure.Segments[^1];
				lastBackgroundLineSegment.IsStroked = IsShowed;
				lastBackgroundLineSegment.Point = arrowBodyEndPoint;
			}
		}

		/// <summary>
		/// Fills in an arc from the end of the first leg's straight piece to a point cornerRadius
		/// along the second leg. The arc bends in the direction of the signed angle between the
		/// legs. Only the passed segment's properties are changed.
		/// </summary>
		private void SetupArcSegmentAsRoundedCorner(Point line1Point1,
		                                            Point line1Point2,
		                                            Point line2Point1,
		                                            Point line2Point2,
		                                            double cornerRadius,
		                                            ref ArcSegment arcSegment)
		{
			Point p = GeometryHelper.GetNewPointForShortenedLine(
			                                                     line2Point1,
			                                                     line2Point2,
			                                                     cornerRadius,
			                                                     true);
			double angleBetweenTwoLines = GeometryHelper.AngleBetween2Lines(
			                                                                line1Point1,
			                                                                line1Point2,
			                                                                line2Point1,
			                                                                line2Point2);

			// A negative angle means the path turns the other way. The sign is moved into the
			// sweep direction so the radius calculation below gets a positive angle.
			var sweepDirection = SweepDirection.Clockwise;
			if (angleBetweenTwoLines < 0)
			{
				angleBetweenTwoLines *= (-1);
				sweepDirection = SweepDirection.Counterclockwise;
			}

			// Uses a triangle with half the turn angle, a 90° angle and cornerRadius as the known
			// side to find the arc radius. Negative results are clamped to 0.
			double arcRadius = GeometryHelper.GetTriangleSide(angleBetweenTwoLines / 2,
			                                                  90,
			                                                  cornerRadius);
			if (arcRadius < 0)
			{
				arcRadius = 0;
			}
			
			Size newArcSize = new Size(arcRadius, arcRadius);

			arcSegment.IsStroked = IsShowed;
			arcSegment.Point = p;
			arcSegment.Size = newArcSize;
			arcSegment.SweepDirection = sweepDirection;
		}

		/// <summary>
		/// Rebuilds the head around the current last point. It takes its direction from the last
		/// leg, so with corners the head follows the final segment and not the overall start-to-end
		/// line.
		/// </summary>
		private void ConfigureArrowHead()
		{
			if (Points == null || Points.Count < 2)
			{
				return;
			}
			Point prevPointToLastPoint = Points[^2];
			// Direction from the tip back toward the previous point. The barbs are placed relative
			// to this angle, so they point backwards along the body.
			double lineAngle = GetLineAngleDegrees(Points[^1], prevPointToLastPoint);

			_mainArrowHeadPathFigure.IsFilled = IsShowed;
			_mainArrowHeadPathFigure.IsClosed = IsShowed;
			_mainArrowHeadPathFigure.StartPoint = Points[^1];
			_mainArrowHeadLineSegment1.IsStroked = IsShowed;
			_mainArrowHeadLineSegment1.Point = GeometryHelper.GetCirclePoint(lineAngle,
																			 ArrowHeadAngle,
																			 ArrowHeadLength,
			                                                                 ArrowHeadLength,
			                                                                 _mainArrowHeadPathFigure.StartPoint);
			_mainArrowHeadLineSegment2.IsStroked = IsShowed;
			// The middle point uses angle offset 0, so it lies on the body line itself,
			// ArrowHeadThickness back from the tip. A thickness smaller than the barb length gives
			// the head a notched back edge.
			_mainArrowHeadLineSegment2.Point = GeometryHelper.GetCirclePoint(lineAngle,
																			 0,
																			 ArrowHeadThickness,
																			 ArrowHeadThickness,
																			 _mainArrowHeadPathFigure.StartPoint);

			_mainArrowHeadLineSegment3.IsStroked = IsShowed;
			_mainArrowHeadLineSegment3.Point = GeometryHelper.GetCirclePoint(lineAngle,
																			 -ArrowHeadAngle,
																			 ArrowHeadLength,
																			 ArrowHeadLength,
																			 _mainArrowHeadPathFigure.StartPoint);
		}
		
		/// <summary>
		/// Returns the direction of lineEnd seen from lineCenter, converted by
		/// GeometryHelper.ConvertToDegrees. Subtracting Atan2(0,0), which is 0, leaves the Atan2
		/// result unchanged.
		/// </summary>
		private double GetLineAngleDegrees(Point lineCenter, Point lineEnd)
		{
			Vector vectorA = lineEnd - lineCenter;
			Point start = new Point(0, 0);
			return GeometryHelper.ConvertToDegrees(Math.Atan2(vectorA.Y, vectorA.X) - Math.Atan2(start.Y, start.X));
		}

		/// <summary>
		/// Replaces the first DottedLineLength of the solid body with dots by moving the body's
		/// start forward. The value is reset on each ConfigureSegments, because ConfigureArrowBody
		/// runs first and writes the start point again.
		/// </summary>
		private void ConfigureDotsAtStart()
		{
			if (IsDotted)
			{
				return;
			}
			// Capped at the first segment's length, so on a very short first leg the dots cover
			// the whole leg and the solid body starts at its end.
			double dottedLineLength = DottedLineLength;
			var mainArrowBodySegment1 = (LineSegment)_mainArrowBodyPathFigure.Segments[0]; //The first segment in the body
			double mainArrowBodySegment1Length = (_mainArrowBodyPathFigure.StartPoint - mainArrowBodySegment1.Point).Length;

			if (dottedLineLength > mainArrowBodySegment1Length)
			{
				dottedLineLength = mainArrowBodySegment1Length;
			}
			// newPoint is where the dots end and the solid body begins, dottedLineLength along the
			// first segment from the start.
			Point newPoint = GeometryHelper.GetNewPointForShortenedLine(_mainArrowBodyPathFigure.StartPoint,
			                                                            mainArrowBodySegment1.Point, 
			                                                            dottedLineLength, 
			                                                            true);

			// The dots start 1.5 × DotsThickness in from the start point. Example: StrokeThickness
			// 1 gives a 2.25 offset, so the first round dot does not spill past the arrow's start.
			_dotsAtStartPathFigure.StartPoint = GeometryHelper.GetNewPointForShortenedLine(_mainArrowBodyPathFigure.StartPoint,
			                                                                               newPoint,
																						   DotsThickness / 2 + DotsThickness, 
																						   true);
			((LineSegment)_dotsAtStartPathFigure.Segments[0]).Point = newPoint;
			// Only the visible body is shortened. The background figure keeps the original start
			// point, so the hover area still reaches the arrow's start.
			_mainArrowBodyPathFigure.StartPoint = newPoint;
			_dotsAtStartPathFigure.IsFilled = IsShowed;
			_dotsAtStartPathFigure.Segments[0].IsStroked = IsShowed;
		}
	}
}
