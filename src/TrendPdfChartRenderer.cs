using System.Windows;
using System.Windows.Media;

namespace ProbeQualificationViewer;

/// <summary>
/// A null Value marks a timestamp without a measurement.
/// </summary>
public sealed record TrendChartPoint(
    DateTime Timestamp,
    decimal? Value,
    bool IsThresholdExceeded = false);

/// <summary>
/// ThresholdPoints and ThresholdName are optional; null means the series has no threshold line.
/// </summary>
public sealed record TrendChartSeries(
    string Name,
    Brush Color,
    IReadOnlyList<TrendChartPoint> Points,
    bool ShowLabel = true,
    IReadOnlyList<TrendChartPoint>? ThresholdPoints = null,
    string? ThresholdName = null,
    bool LabelAbovePlot = false);
