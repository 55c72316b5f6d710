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

/// <summary>
/// The series of one probe-tip combination's charts: the offset and scanning charts only where
/// some row has such values, the form chart always.
/// </summary>
internal sealed record TrendChartSet(
    IReadOnlyList<TrendChartSeries>? Offset,
    string FormTitle,
    IReadOnlyList<TrendChartSeries> Form,
    IReadOnlyList<TrendChartSeries>? Scanning)
{
    /// <summary>Whether any chart has a value to draw, threshold values included, as TrendChart counts them.</summary>
    internal bool HasValue => new[] { Offset, Form, Scanning }
        .OfType<IReadOnlyList<TrendChartSeries>>()
        .SelectMany(charts => charts)
        .SelectMany(series => series.Points.Concat(series.ThresholdPoints ?? []))
        .Any(point => point.Value.HasValue);

    /// <summary>Lays the series out as chart controls, for the trend tab and the PDF alike.</summary>
    internal (TrendChart? Offset, TrendChart Form, TrendChart? Scanning) CreateCharts(string dateTimeFormat, int decimalPlaces)
    {
        TrendChart? Chart(string title, IReadOnlyList<TrendChartSeries>? series)
        {
            if (series is null)
                return null;
            var chart = new TrendChart { Title = title, DateTimeFormat = dateTimeFormat, DecimalPlaces = decimalPlaces };
            chart.SetData(series, AppLanguage.T(
                "Für diese Auswahl sind keine numerischen Werte verfügbar.",
                "No numeric values available for this selection.",
                "Nessun valore numerico disponibile per questa selezione.",
                "No hay valores numéricos disponibles para esta selección."));
            return chart;
        }

        return (Chart("", Offset), Chart(FormTitle, Form)!,
            Chart(ColumnLayout.Caption(nameof(QualificationResult.ScanningRadiusDeviation)), Scanning));
    }
}

/// <summary>
/// Builds the trend series of one probe-tip combination and renders its charts off screen for a
/// trend PDF page.
/// </summary>
internal static class TrendPdfChartRenderer
{
    // The exporter stretches each image over its share of a landscape page below the page title;
    // rendering at about that size and aspect keeps the charts from being distorted.
    private const int ImageWidth = 1000;
    private const int ImageAreaHeight = 580;

    /// <summary>Each series has one point per row in time order, null where the row has no value.</summary>
    internal static TrendChartSet CreateSeries(IReadOnlyList<QualificationResult> rows)
    {
        var ordered = rows.OrderBy(row => row.Timestamp).ToArray();
        IReadOnlyList<TrendChartPoint> Points(Func<QualificationResult, decimal?> value, Func<QualificationResult, bool>? exceeded = null) =>
            ordered.Select(row => new TrendChartPoint(row.Timestamp.LocalDateTime, value(row), exceeded?.Invoke(row) ?? false)).ToArray();
        TrendChartSeries Series(string property, Brush color, Func<QualificationResult, decimal?> value) =>
            new(ColumnLayout.Caption(property), color, Points(value));

        var offset = ordered.Any(row => row.HasOffset)
            ? new[]
            {
                Series(nameof(QualificationResult.OffsetActualX), Brushes.Firebrick, row => row.OffsetActualX),
                Series(nameof(QualificationResult.OffsetActualY), Brushes.SeaGreen, row => row.OffsetActualY),
                Series(nameof(QualificationResult.OffsetActualZ), Brushes.RoyalBlue, row => row.OffsetActualZ)
            }
            : null;
        var form = new List<TrendChartSeries>
        {
            new(ColumnLayout.Caption(nameof(QualificationResult.Form)), Brushes.SteelBlue,
                Points(row => row.Form, row => row.IsFormThresholdExceeded),
                ThresholdPoints: Points(row => row.FormDeviationThreshold),
                ThresholdName: ColumnLayout.Caption(nameof(QualificationResult.FormDeviationThreshold)))
        };
        var formTitle = ColumnLayout.Caption(nameof(QualificationResult.Form));
        if (ordered.Any(row => row.IsLineLaserQualification && row.StandardDeviation is not null))
        {
            form.Add(new TrendChartSeries(ColumnLayout.Caption(nameof(QualificationResult.StandardDeviation)), Brushes.DarkOrange,
                Points(row => row.StandardDeviation, row => row.IsStandardDeviationThresholdExceeded),
                ThresholdPoints: Points(row => row.StandardDeviationThreshold),
                ThresholdName: ColumnLayout.Caption(nameof(QualificationResult.StandardDeviationThreshold))));
            formTitle = AppLanguage.T("Form / Standardabweichung", "Form / Standard deviation", "Forma / Deviazione standard", "Forma / Desviación estándar");
        }
        var scanning = ordered.Any(row => row.ScanningRadiusDeviation is not null)
            ? new[] { Series(nameof(QualificationResult.ScanningRadiusDeviation), Brushes.Purple, row => row.ScanningRadiusDeviation) }
            : null;
        return new TrendChartSet(offset, formTitle, form, scanning);
    }

    /// <summary>A combination can be exported with at least two rows and at least one chart value.</summary>
    internal static bool CanExport(IReadOnlyList<QualificationResult> rows) =>
        rows.Count >= 2 && CreateSeries(rows).HasValue;

    internal static QualificationPdfExporter.TrendPdfPage Render(
        string probe, string tip, IReadOnlyList<QualificationResult> rows, string dateTimeFormat, int decimalPlaces)
    {
        var (offset, form, scanning) = CreateSeries(rows).CreateCharts(dateTimeFormat, decimalPlaces);
        // The shares of the image area that QualificationPdfExporter gives the offset and scanning
        // charts; the form chart takes the rest.
        var (offsetShare, scanningShare) = (offset, scanning) switch
        {
            (null, null) => (0d, 0d),
            (null, _) => (0d, 0.5),
            (_, null) => (0.6, 0d),
            _ => (0.45, 0.25)
        };
        int Height(double share) => (int)(ImageAreaHeight * share);
        return new QualificationPdfExporter.TrendPdfPage(
            probe,
            tip,
            offset?.RenderForPdf(ImageWidth, Height(offsetShare)) ?? [],
            form.RenderForPdf(ImageWidth, Height(1 - offsetShare - scanningShare)),
            SingleChart: offset is null,
            ScanningRadiusImage: scanning?.RenderForPdf(ImageWidth, Height(scanningShare)));
    }
}
