/*
 * Draws a WPF chart with one stacked panel per series, where every panel shares a time axis built
 * from distinct timestamps and has its own value scale. SetData rebuilds the axis and a
 * timestamp-to-index lookup, then invalidates layout and rendering. OnRender, tooltip hit testing
 * and GetDataPointPosition each rebuild the geometry through CreatePlotLayout and place points
 * through TryGetPointPosition, so hover targets match the drawn markers. RenderForPdf copies the
 * data into a separate offscreen chart and rasterizes it to PNG. Mouse moves show the name, time
 * and value of the nearest point in a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace ProbeQualificationViewer;

/// <summary>Draws one or more full-domain value series inside shared date boundaries.</summary>
public sealed class TrendChart : FrameworkElement
{
    private static readonly Brush TextBrush = Brushes.Black;
    /// <summary>
    /// Created without a color from Brushes, so the static constructor freezes it before any
    /// rendering shares it.
    /// </summary>
    private static readonly Brush GridBrush = new SolidColorBrush(Color.FromRgb(220, 220, 220));
    private static readonly Brush AxisBrush = new SolidColorBrush(Color.FromRgb(100, 100, 100));
    private readonly ToolTip _pointToolTip;
    /// <summary>
    /// Empty until SetData runs; OnRender then shows the empty message instead of trying to build a
    /// layout.
    /// </summary>
    private IReadOnlyList<TrendChartSeries> _series = [];
    private IReadOnlyList<TrendChartPoint> _axisPoints = [];
    /// <summary>
    /// Maps each timestamp to its position in _axisPoints. TryGetPointPosition uses this to get x,
    /// so a point whose timestamp is missing here is not drawn.
    /// </summary>
    private IReadOnlyDictionary<DateTime, int> _axisPointIndexes = new Dictionary<DateTime, int>();
    private string _emptyMessage = "";

    /// <summary>Gets or sets the chart title.</summary>
    public string Title { get; set; } = "";

    /// <summary>Gets or sets the format for full shared date and time coordinates.</summary>
    public string DateTimeFormat { get; set; } = "dd.MM.yyyy HH:mm";

    /// <summary>Gets or sets the number of decimal places used for measured and axis values.</summary>
    public int DecimalPlaces { get; set; } = NumberFormatting.DefaultDecimalPlaces;

    /// <summary>
    /// Freezing makes the shared brushes immutable, which lets every chart instance reuse them and
    /// saves WPF from tracking changes. TextBrush comes from Brushes and is already frozen.
    /// </summary>
    static TrendChart()
    {
        GridBrush.Freeze();
        AxisBrush.Freeze();
    }

    /// <summary>Initializes a new instance of the <see cref="TrendChart"/> class.</summary>
    public TrendChart()
    {
        // The tooltip is placed at the mouse and stays open by itself. The MouseMove and
        // MouseLeave handlers decide when it opens and closes.
        _pointToolTip = new ToolTip
        {
            PlacementTarget = this,
            Placement = PlacementMode.Mouse,
            StaysOpen = true
        };
        MouseMove += TrendChart_MouseMove;
        MouseLeave += TrendChart_MouseLeave;
    }

    /// <summary>Sets the series and empty-state text rendered by this control.</summary>
    internal void SetData(
        IReadOnlyList<TrendChartSeries> series,
        string emptyMessage,
        IReadOnlyList<TrendChartPoint>? axisPoints = null)
    {
        _series = series;
        // Uses the given axis points, or else the measured points of every series; threshold
        // points never add axis entries. Equal timestamps collapse to the first entry, then the
        // entries are sorted. Example: series A at 10:00 and 11:00 plus series B at 11:00 and
        // 12:00 give three axis entries, indexed 0, 1 and 2.
        _axisPoints = (axisPoints?.AsEnumerable() ?? series.SelectMany(item => item.Points))
            .GroupBy(point => point.Timestamp)
            .Select(group => group.First())
            .OrderBy(point => point.Timestamp)
            .ToArray();
        // Timestamps are already unique after grouping, so ToDictionary cannot meet a duplicate
        // key here.
        _axisPointIndexes = _axisPoints
            .Select((point, index) => (point.Timestamp, index))
            .ToDictionary(item => item.Timestamp, item => item.index);
        _emptyMessage = emptyMessage;
        // The minimum height depends on the series count and on the date label sizes, so measure
        // must run again, not only render.
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>Measures the layout needed by all rendered chart panels.</summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        // Asks for no width of its own and takes the arranged width. The requested height is the
        // smallest that fits all panels and the rotated date labels.
        return new Size(0, GetMinimumChartHeight());
    }

    /// <summary>
    /// Renders to a separate instance so the on-screen chart's layout is untouched. Height is
    /// raised to the chart's minimum. Measure, Arrange and UpdateLayout set ActualWidth and
    /// ActualHeight, which CreatePlotLayout reads before the VisualBrush paints. Returns PNG bytes.
    /// </summary>
    internal byte[] RenderForPdf(int width, int height)
    {
        var chart = new TrendChart
        {
            Title = Title,
            DateTimeFormat = DateTimeFormat,
            DecimalPlaces = DecimalPlaces
        };
        chart.SetData(_series, _emptyMessage, _axisPoints);
        height = Math.Max(height, (int)Math.Ceiling(chart.GetMinimumChartHeight()));
        chart.Measure(new Size(width, height));
        chart.Arrange(new Rect(0, 0, width, height));
        chart.UpdateLayout();
        var drawing = new DrawingVisual();
        using (var context = drawing.RenderOpen())
        {
            context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
            context.DrawRectangle(
                new VisualBrush(chart),
                null,
                new Rect(0, 0, width, height));
        }

        // Twice the pixel count at 192 DPI keeps the image at width by height device-independent
        // units with double detail. Example: 600 by 300 becomes a 1200 by 600 pixel bitmap.
        var bitmap = new RenderTargetBitmap(
            width * 2,
            height * 2,
            192,
            192,
            PixelFormats.Pbgra32);
        bitmap.Render(drawing);
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = new MemoryStream();
        encoder.Save(stream);
        return stream.ToArray();
    }

    /// <summary>Draws the chart title, optional empty state, and all data panels.</summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);

        // Pixels-per-dip scaling that CreateText passes to FormattedText.
        var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
        DrawText(drawingContext, Title, 12, 8, 14, TextBrush, dpi);
        // All() is also true when there are no series or no points. Returning here keeps
        // CreatePlotLayout, which throws on an empty axis, from running for charts with nothing to
        // plot.
        if (_series
            .SelectMany(series => series.Points.Concat(series.ThresholdPoints ?? []))
            .ToArray()
            .All(point => !point.Value.HasValue))
        {
            DrawCenteredText(
                drawingContext,
                _emptyMessage,
                ActualWidth,
                ActualHeight,
                12,
                AxisBrush,
                dpi);
            return;
        }

        var layout = CreatePlotLayout();
        for (var seriesIndex = 0; seriesIndex < _series.Count; seriesIndex++)
        {
            DrawSeriesPanel(drawingContext, _series[seriesIndex], seriesIndex, layout, dpi);
        }
        // Drawn once, under the last panel, because every panel shares the same x positions.
        DrawDateLabels(
            drawingContext,
            GetAxisPoints(),
            layout.Left,
            layout.Right,
            layout.Bottom,
            dpi);
    }

    /// <summary>
    /// pointIndex counts into this series' own points sorted by time, including points without a
    /// value. It is not an axis index. ElementAt throws when the index is out of range.
    /// </summary>
    internal Point GetDataPointPosition(int seriesIndex, int pointIndex)
    {
        var layout = CreatePlotLayout();
        var point = _series[seriesIndex].Points
            .OrderBy(item => item.Timestamp)
            .ElementAt(pointIndex);
        // TryGetPointPosition also fails when the point's timestamp is missing from the axis, so
        // this exception covers that case too.
        if (!TryGetPointPosition(_series[seriesIndex], seriesIndex, point, layout, out var position)) {
            throw new ArgumentException("The selected chart point has no value.", nameof(pointIndex));
        }
        return position;
    }

    internal string? GetTooltipAt(Point position)
    {
        // Same guard as OnRender, so CreatePlotLayout is not called when there is nothing plotted.
        if (!_series.Any(series => series.Points.Concat(series.ThresholdPoints ?? []).Any(point => point.Value.HasValue)))
        {
            return null;
        }

        var layout = CreatePlotLayout();
        // Holds a squared distance, so only points within 10 units of the cursor qualify. Because
        // the comparison is <=, a tie goes to the point checked later: a later series, a threshold
        // point over a measured point, or a later time.
        var nearestDistance = 100d;
        TrendChartPoint? nearestPoint = null;
        string? nearestSeriesName = null;
        foreach (var (series, seriesIndex) in _series.Select((series, index) => (series, index)))
        {
            // Pairs each point list with the name shown in the tooltip. A threshold list without
            // points or without a name is skipped.
            foreach (var (points, seriesName) in new[] {
                (series.Points, series.Name),
                (series.ThresholdPoints, series.ThresholdName)
            })
            {
                if (points is null || seriesName is null)
                {
                    continue;
                }
                foreach (var point in points.OrderBy(point => point.Timestamp).ToArray())
                {
                    if (TryGetPointPosition(series, seriesIndex, point, layout, out var candidate))
                    {
                        var distance = (candidate - position).LengthSquared;
                        if (distance <= nearestDistance)
                        {
                            nearestDistance = distance;
                            nearestPoint = point;
                            nearestSeriesName = seriesName;
                        }
                    }
                }
            }
        }

        // Returns null when no point is within range. Otherwise the text has three lines: the
        // series or threshold name, the formatted timestamp, and the value rounded to
        // DecimalPlaces.
        return nearestSeriesName is null || nearestPoint?.Value is not { } pointValue
            ? null
            : $"{nearestSeriesName}{Environment.NewLine}{nearestPoint.Timestamp.ToString(DateTimeFormat, System.Globalization.CultureInfo.CurrentCulture)}{Environment.NewLine}{NumberFormatting.Format(pointValue, DecimalPlaces)}";
    }

    private void TrendChart_MouseMove(object sender, MouseEventArgs e)
    {
        // Runs the full nearest-point scan, including layout, on every mouse move.
        var tooltip = GetTooltipAt(e.GetPosition(this));
        if (tooltip is null)
        {
            _pointToolTip.IsOpen = false;
            return;
        }

        // Content is updated even while the tooltip is open, so moving straight from one point to
        // another shows the new values.
        _pointToolTip.Content = tooltip;
        if (!_pointToolTip.IsOpen)
        {
            _pointToolTip.IsOpen = true;
        }
    }

    private void TrendChart_MouseLeave(object sender, MouseEventArgs e)
    {
        _pointToolTip.IsOpen = false;
    }

    private void DrawSeriesPanel(
        DrawingContext context,
        TrendChartSeries series,
        int seriesIndex,
        PlotLayout layout,
        double dpi)
    {
        var points = series.Points.OrderBy(point => point.Timestamp).ToArray();
        // Panels stack down from layout.Top. Example: Top 34, PanelHeight 48 and Gap 16 give
        // series 2 a panel from 162 to 210.
        var panelTop = layout.Top + (layout.PanelHeight + layout.Gap) * seriesIndex;
        var panelBottom = panelTop + layout.PanelHeight;
        var isLastPanel = seriesIndex == _series.Count - 1;
        // A label above the plot is cut to the plot width with an ellipsis. Otherwise it sits at x
        // 8 in the left margin.
        if (series.ShowLabel)
        {
            var label = CreateText(series.Name, 11, series.Color, dpi);
            if (series.LabelAbovePlot)
            {
                label.MaxTextWidth = Math.Max(1, layout.Right - layout.Left);
                label.Trimming = TextTrimming.CharacterEllipsis;
            }

            context.DrawText(
                label,
                new Point(series.LabelAbovePlot ? layout.Left : 8, panelTop + 3));
        }

        var thresholdPoints = (series.ThresholdPoints ?? [])
            .OrderBy(point => point.Timestamp)
            .ToArray();
        // The scale includes threshold values so the threshold line fits in the panel.
        // TryGetPointPosition repeats this same range rule, and both must stay identical for
        // markers and hover positions to agree.
        var values = points.Concat(thresholdPoints)
            .Where(point => point.Value.HasValue)
            .Select(point => (double)point.Value!.Value)
            .ToArray();
        // A panel without any values draws only its label.
        if (values.Length == 0)
        {
            return;
        }

        // Leaves 20 units under a label placed above the plot. The last panel gets 4 units of
        // bottom padding instead of 2.
        var plotTop = panelTop + (series.LabelAbovePlot ? 20 : 4);
        var plotBottom = panelBottom - (isLastPanel ? 4 : 2);
        var plotHeight = Math.Max(1, plotBottom - plotTop);
        var minimum = values.Min();
        var maximum = values.Max();
        // A flat range is widened by 10 percent of its size, at least 0.1, to avoid dividing by
        // zero when mapping y. Example: all values 5 give 4.5 to 5.5, and all zeros give -0.1 to
        // 0.1.
        if (minimum == maximum)
        {
            var adjustment = Math.Max(Math.Abs(minimum) * 0.1, 0.1);
            minimum -= adjustment;
            maximum += adjustment;
        }

        var axisPen = new Pen(AxisBrush, 1);
        // Three gridlines at the top, middle and bottom, labeled with the maximum, the midpoint
        // and the minimum. Each label is right-aligned 6 units left of the axis.
        for (var lineIndex = 0; lineIndex <= 2; lineIndex++)
        {
            var y = plotTop + plotHeight * lineIndex / 2d;
            context.DrawLine(new Pen(GridBrush, 1), new Point(layout.Left, y), new Point(layout.Right, y));
            var value = maximum - (maximum - minimum) * lineIndex / 2d;
            var label = CreateText(NumberFormatting.Format(value, DecimalPlaces), 9, TextBrush, dpi);
            context.DrawText(label, new Point(layout.Left - label.Width - 6, y - label.Height / 2));
        }
        context.DrawLine(axisPen, new Point(layout.Left, plotTop), new Point(layout.Left, plotBottom));
        // The threshold is drawn before the measured line so the measured line and markers appear
        // on top. A point without a value breaks the dashed line.
        if (thresholdPoints.Length != 0)
        {
            var thresholdPen = new Pen(Brushes.DimGray, 1.5) { DashStyle = DashStyles.Dash };
            Point? previousThresholdPoint = null;
            Point? visibleThresholdPoint = null;
            for (var pointIndex = 0; pointIndex < thresholdPoints.Length; pointIndex++)
            {
                var point = thresholdPoints[pointIndex];
                if (!point.Value.HasValue)
                {
                    previousThresholdPoint = null;
                    continue;
                }
                if (!TryGetPointPosition(series, seriesIndex, point, layout, out var position))
                {
                    continue;
                }
                visibleThresholdPoint ??= position;
                if (previousThresholdPoint.HasValue)
                {
                    context.DrawLine(thresholdPen, previousThresholdPoint.Value, position);
                }
                previousThresholdPoint = position;
            }
            if (series.ThresholdName is not null && visibleThresholdPoint is { } thresholdPoint)
            {
                var label = CreateText(series.ThresholdName, 10, Brushes.DimGray, dpi);
                // The label starts 4 units right of the first visible threshold point but moves
                // left to end at the plot's right edge. Its y stays above the point and below the
                // top of the panel or plot area.
                var x = Math.Min(
                    thresholdPoint.X + 4,
                    Math.Max(layout.Left, layout.Right - label.Width));
                var y = Math.Max(
                    series.LabelAbovePlot ? plotTop : panelTop + 2,
                    thresholdPoint.Y - label.Height - 2);
                context.DrawText(label, new Point(x, y));
            }
        }

        // A missing value breaks the line. Visible points are collected so their markers are drawn
        // after every segment, which keeps markers on top of the lines.
        var linePen = new Pen(series.Color, 2);
        var visiblePoints = new List<(Point Position, TrendChartPoint Point)>();
        Point? previousPoint = null;
        for (var pointIndex = 0; pointIndex < points.Length; pointIndex++)
        {
            var point = points[pointIndex];
            if (!point.Value.HasValue)
            {
                previousPoint = null;
                continue;
            }

            if (!TryGetPointPosition(series, seriesIndex, point, layout, out var position))
            {
                continue;
            }

            if (previousPoint.HasValue)
            {
                context.DrawLine(linePen, previousPoint.Value, position);
            }

            visiblePoints.Add((position, point));
            previousPoint = position;
        }

        // Points over the threshold get a red marker and a dark red value label on a white box so
        // gridlines do not show through.
        foreach (var visiblePoint in visiblePoints)
        {
            context.DrawEllipse(
                visiblePoint.Point.IsThresholdExceeded ? Brushes.Red : series.Color,
                null,
                visiblePoint.Position,
                3.5,
                3.5);
            if (!visiblePoint.Point.IsThresholdExceeded || visiblePoint.Point.Value is not { } value)
            {
                continue;
            }

            var label = CreateText(NumberFormatting.Format(value, DecimalPlaces), 10, Brushes.DarkRed, dpi);
            // Centers the label on the point, but keeps it within the plot's horizontal bounds.
            var x = Math.Clamp(
                visiblePoint.Position.X - label.Width / 2,
                layout.Left,
                Math.Max(layout.Left, layout.Right - label.Width));
            var panelLabelTop = series.LabelAbovePlot ? plotTop : panelTop;
            var labelY = visiblePoint.Position.Y - label.Height - 5;
            // Moves the label below the point if it would rise past the top. If it then passes the
            // panel bottom, it is pushed up, but never above the top limit.
            if (labelY < panelLabelTop)
            {
                labelY = visiblePoint.Position.Y + 5;
            }
            if (labelY + label.Height > panelBottom)
            {
                labelY = Math.Max(panelLabelTop, panelBottom - label.Height);
            }

            context.DrawRectangle(
                Brushes.White,
                null,
                new Rect(x - 2, labelY - 1, label.Width + 4, label.Height + 2));
            context.DrawText(label, new Point(x, labelY));
        }
    }

    /// <summary>
    /// Widest and tallest formatted axis date across all axis points. With no axis points the
    /// result is 0 by 0.
    /// </summary>
    private Size GetDateLabelSize()
    {
        var dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;
        Size result = default;
        foreach (var point in _axisPoints)
        {
            var formatted = point.Timestamp.ToString(
                DateTimeFormat,
                System.Globalization.CultureInfo.CurrentCulture);
            var label = CreateText(formatted, 10, TextBrush, dpi);
            result.Width = Math.Max(result.Width, label.Width);
            result.Height = Math.Max(result.Height, label.Height);
        }

        return result;
    }

    /// <summary>
    /// A W by H label turned 45 degrees covers (W+H)/√2 both vertically and horizontally. Example:
    /// 100 by 14 covers about 80.6. This sets the bottom margin and the smallest left margin.
    /// </summary>
    private double GetDateLabelExtent()
    {
        var size = GetDateLabelSize();
        return (size.Width + size.Height) / Math.Sqrt(2);
    }

    private double GetMinimumPlotHeight()
    {
        // Each panel needs 64 units when any label sits above its plot, otherwise 48, plus 16
        // between panels. Example: three series with labels beside the plot need 3·48 + 2·16 =
        // 176.
        var panelHeight = _series.Any(series => series.LabelAbovePlot) ? 64 : 48;
        return Math.Max(48, _series.Count * panelHeight
            + Math.Max(0, _series.Count - 1) * 16);
    }

    private double GetMinimumChartHeight()
    {
        const double titleHeight = 34;
        const double bottomMargin = 16;
        // Adds the 34-unit title band, the panels, the rotated date labels and a 16-unit bottom
        // margin.
        return titleHeight
            + GetMinimumPlotHeight()
            + GetDateLabelExtent()
            + bottomMargin;
    }

    private PlotLayout CreatePlotLayout()
    {
        var axisPoints = GetAxisPoints();
        if (axisPoints.Count == 0)
        {
            throw new InvalidOperationException("Chart data is not available.");
        }

        var labelExtent = GetDateLabelExtent();
        const double top = 34;

        // The left margin is at least 74, and wider when needed so the first rotated date label,
        // which reaches left of its tick, fits.
        var left = Math.Max(74, labelExtent + 8);
        // Uses the actual height but never less than the minimum panel height. Example:
        // ActualHeight 400, a label extent of 80 and three 48-unit series give max(210, 304) =
        // 304. Each panel is then (270 − 32) / 3 ≈ 79.3 tall.
        var bottom = Math.Max(
            top + GetMinimumPlotHeight(),
            ActualHeight - labelExtent - 16);
        var allPanelsHeight = bottom - top;
        const double gap = 16;
        var panelHeight = (allPanelsHeight - gap * (_series.Count - 1)) / _series.Count;
        return new PlotLayout(
            axisPoints.Count,
            left,
            Math.Max(left + 1, ActualWidth - 20),
            top,
            bottom,
            panelHeight,
            gap);
    }

    private IReadOnlyList<TrendChartPoint> GetAxisPoints()
    {
        return _axisPoints;
    }

    private bool TryGetPointPosition(
        TrendChartSeries series,
        int seriesIndex,
        TrendChartPoint point,
        PlotLayout layout,
        out Point position)
    {
        // Fails without a value, when the series has no values, or when the timestamp is missing
        // from the axis, which can happen when SetData receives explicit axis points.
        position = default;
        if (point.Value is not { } value)
        {
            return false;
        }

        var values = series.Points
            .Concat(series.ThresholdPoints ?? [])
            .Where(item => item.Value.HasValue)
            .Select(item => (double)item.Value!.Value)
            .ToArray();
        if (values.Length == 0)
        {
            return false;
        }

        var minimum = values.Min();
        var maximum = values.Max();
        if (minimum == maximum)
        {
            var adjustment = Math.Max(Math.Abs(minimum) * 0.1, 0.1);
            minimum -= adjustment;
            maximum += adjustment;
        }

        var panelTop = layout.Top + (layout.PanelHeight + layout.Gap) * seriesIndex;
        var panelBottom = panelTop + layout.PanelHeight;
        var plotTop = panelTop + (series.LabelAbovePlot ? 20 : 4);
        var plotBottom = panelBottom - (seriesIndex == _series.Count - 1 ? 4 : 2);
        var plotHeight = Math.Max(1, plotBottom - plotTop);
        if (!_axisPointIndexes.TryGetValue(point.Timestamp, out var index))
        {
            return false;
        }

        // Axis entries are spaced evenly by index, not in proportion to time. A single entry is
        // centered. Example: Left 74, Right 580, five entries, index 2 gives x = 327.
        var x = layout.PointCount <= 1
            ? layout.Left + (layout.Right - layout.Left) / 2
            : layout.Left + (double)index / (layout.PointCount - 1) * (layout.Right - layout.Left);
        // Maps the minimum to plotBottom and the maximum to plotTop, since screen y grows
        // downward.
        var y = plotBottom - ((double)value - minimum) / (maximum - minimum) * plotHeight;
        position = new Point(x, y);
        return true;
    }

    private void DrawDateLabels(
        DrawingContext context,
        IReadOnlyList<TrendChartPoint> points,
        double left,
        double right,
        double bottom,
        double dpi)
    {
        // Each label needs its rotated extent plus 8 units of spacing. Example: width 500 and
        // extent 80 give a spacing of 88 and room for 6 labels. With 21 points the step is
        // ceil(20/5) = 4, giving indexes 0, 4, 8, 12, 16 and 20.
        var labelExtent = GetDateLabelExtent() + 8;
        var maximumLabels = Math.Max(2, (int)((right - left) / labelExtent) + 1);
        var step = Math.Max(1, (int)Math.Ceiling((points.Count - 1) / (double)(maximumLabels - 1)));
        var indexes = Enumerable.Range(0, points.Count).Where(index => index % step == 0).ToList();
        // The last timestamp is always labeled. It replaces the final picked index so the two are
        // not crowded together. Example: 20 points with step 4 pick 0 to 16, then 16 is swapped
        // for 19. Callers reach this only with a non-empty axis, so indexes has at least one
        // entry.
        if (indexes[^1] != points.Count - 1)
        {
            if (indexes.Count > 1)
            {
                indexes.RemoveAt(indexes.Count - 1);
            }

            indexes.Add(points.Count - 1);
        }

        foreach (var index in indexes)
        {
            var x = points.Count <= 1
                ? left + (right - left) / 2
                : left + (double)index / (points.Count - 1) * (right - left);
            var label = CreateText(points[index].Timestamp.ToString(DateTimeFormat, System.Globalization.CultureInfo.CurrentCulture), 10, TextBrush, dpi);
            var y = bottom + 7;
            // Rotates about the tick position. The text is drawn to end at the tick and slants
            // away from it.
            context.PushTransform(new RotateTransform(-45, x, y));
            context.DrawText(label, new Point(x - label.Width, y));
            context.Pop();
        }
    }

    private static void DrawText(DrawingContext context, string value, double x, double y, double size, Brush brush, double dpi)
    {
        context.DrawText(CreateText(value, size, brush, dpi), new Point(x, y));
    }

    private static void DrawCenteredText(
        DrawingContext context,
        string value,
        double width,
        double height,
        double size,
        Brush brush,
        double dpi)
    {
        // Centered within the given size, but never placed at a negative offset when the text is
        // larger.
        var formatted = CreateText(value, size, brush, dpi);
        context.DrawText(
            formatted,
            new Point(
                Math.Max(0, (width - formatted.Width) / 2),
                Math.Max(0, (height - formatted.Height) / 2)));
    }
    /// <summary>
    /// All chart text uses Segoe UI, the current culture and left-to-right flow. dpi is the
    /// pixels-per-dip value that FormattedText needs for correct scaling.
    /// </summary>
    private static FormattedText CreateText(string value, double size, Brush brush, double dpi)
    {
        return new FormattedText(
            value,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface("Segoe UI"),
            size,
            brush,
            dpi);
    }

    /// <summary>
    /// Geometry shared by panel drawing, point placement and hit testing. PointCount is the number
    /// of axis entries that sets x spacing.
    /// </summary>
    private sealed record PlotLayout(
        int PointCount,
        double Left,
        double Right,
        double Top,
        double Bottom,
        double PanelHeight,
        double Gap);
}
