/*
 * Turns qualification result rows into landscape PDF pages: a paginated table, trend pages built
 * from chart images, or both in one document. For the table, CreateGroups splits rows into
 * sections, columns that hold data are chosen, and column widths are measured and allocated. Cell
 * text is wrapped to those widths, and rows are drawn page by page, with the title, group lines
 * and header row repeated on each new page. AppendTrend adds one page per TrendPdfPage, stacking
 * its images under a short heading. Every public save path ends in SaveAtomically, which writes a
 * temporary file and then moves it over the target.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Events;
using PdfSharp.Pdf;

namespace ProbeQualificationViewer;

internal static class QualificationPdfExporter
{
    /// <summary>
    /// FormImage is decoded for every trend page. OffsetImage is drawn only when SingleChart is
    /// false. A non-null ScanningRadiusImage switches DrawTrendPage to a three-part layout.
    /// </summary>
    internal sealed record TrendPdfPage(
        string Probe, string Tip, byte[] OffsetImage, byte[] FormImage,
        bool SingleChart = false, byte[]? ScanningRadiusImage = null);

    /// <summary>
    /// Distance in points kept free on the left, right and bottom of every page.
    /// </summary>
    private const double Margin = 24;
    // The side margin plus one centimetre (72 points per inch, 2.54 centimetres per inch).
    private const double TopMargin = Margin + 72 / 2.54;
    /// <summary>
    /// Inner cell spacing, applied on both sides of a cell, so widths and heights always gain 2 *
    /// Padding.
    /// </summary>
    private const double Padding = 3;
    /// <summary>
    /// Vertical advance for every body, header and group line; all pagination arithmetic counts
    /// lines in this unit.
    /// </summary>
    private const double LineHeight = 11;
    /// <summary>
    /// Advance per title line, on table pages and trend pages alike.
    /// </summary>
    private const double TitleLineHeight = 19;

    /// <summary>Writes the supplied result rows in the given order as a table of the selected columns.
    /// The caller supplies rows in display order so filtering and sorting remain identical.</summary>
    public static void Save(string path, string title, PageSize paperSize, IReadOnlyList<QualificationResult> results,
        IReadOnlyList<string> columnNames, PdfGrouping grouping, PdfFormHighlight highlight, string dateFormat,
        int timeFormat, bool groupByAlgorithm = false, bool overwrite = true, int decimalPlaces = NumberFormatting.DefaultDecimalPlaces)
    {
        // The whole table is built in memory before SaveAtomically touches the target path, so an
        // exception while laying out leaves any existing file alone.
        using var document = new PdfDocument();
        document.Info.Title = title;
        AppendTable(document, title, paperSize, results, columnNames, grouping, highlight, dateFormat,
            timeFormat, groupByAlgorithm, decimalPlaces);
        SaveAtomically(document, path, overwrite);
    }

    /// <summary>
    /// Groups the rows, then for each group picks columns, measures widths and draws rows. A row
    /// too tall for the rest of a page continues on a new page that repeats the title, group lines
    /// and header row.
    /// </summary>
    private static void AppendTable(PdfDocument document, string title, PageSize paperSize,
        IReadOnlyList<QualificationResult> results, IReadOnlyList<string> columnNames,
        PdfGrouping grouping, PdfFormHighlight highlight, string dateFormat, int timeFormat,
        bool groupByAlgorithm, int decimalPlaces)
    {
        // Materialised once, so the grouping below works on a fixed array regardless of the
        // caller's collection type.
        var rows = results.ToArray();
        // Rejects an undefined highlight value before any page is added to the document.
        if (!Enum.IsDefined(highlight)) throw new ArgumentOutOfRangeException(nameof(highlight));
        var groups = CreateGroups(rows, grouping, dateFormat, groupByAlgorithm);
        var bodyFont = new XFont("Arial", 8.5);
        var underlineFont = new XFont("Arial", 8.5, XFontStyleEx.Underline);
        var boldFont = new XFont("Arial", 8.5, XFontStyleEx.Bold);
        var titleFont = new XFont("Arial", 15, XFontStyleEx.Bold);
        // Widths are needed before any page graphics exist, so measuring uses a separate context
        // that draws nothing.
        using var measureGraphics = XGraphics.CreateMeasureContext(new XSize(1, 1), XGraphicsUnit.Point,
            XPageDirection.Downwards);
        var measurer = new TextMeasurer(measureGraphics);
        // The first page is created up front because its size supplies contentWidth and
        // pageBottom. The first group draws on it, and each later group adds its own page.
        var page = AddPage(document, paperSize);
        var contentWidth = page.Width.Point - 2 * Margin;
        var pageBottom = page.Height.Point - Margin;
        // The title is wrapped once and repeated on every table page.
        var titleLines = WrapText(measurer, title, titleFont, contentWidth);
        // Only one page graphics object is open at a time. The finally block disposes whichever
        // one is still open if an exception interrupts drawing.
        XGraphics? graphics = null;
        try
        {
            var isFirstGroup = true;
            foreach (var tableGroup in groups)
            {
                // Columns are chosen from ColumnRows rather than Rows, so every subgroup of one
                // algorithm, or every probe or date group, shows the same columns as its siblings.
                // Without rows no column holds data, so the header-only table shows every selected one.
                var properties = (tableGroup.ColumnRows.Length == 0
                        ? columnNames.Where(name => typeof(QualificationResult).GetProperty(name) != null)
                        : GetPopulatedColumnNames(tableGroup.ColumnRows, columnNames))
                    .Select(name => typeof(QualificationResult).GetProperty(name)!).ToArray();
                // Thrown when no selected name matches a property of QualificationResult, or when
                // rows exist but none of the selected columns holds data for them.
                if (properties.Length == 0) throw new InvalidOperationException(AppLanguage.T(
                        "Für den PDF-Abschnitt muss mindestens eine gefüllte Spalte ausgewählt sein.",
                        "At least one selected PDF column must contain data for each section.",
                        "Almeno una colonna PDF selezionata deve contenere dati per ogni sezione.",
                        "Debe haber al menos una columna PDF seleccionada con datos en cada sección."));
                // Inserts a space between a lowercase letter and the following capital, so
                // "StandardDeviation" becomes "Standard Deviation".
                var headers = properties.Select(property => Regex.Replace(property.Name, "(?<=[a-z])(?=[A-Z])", " ")).ToArray();
                // Decimal and nullable-decimal columns are right-aligned in body rows; DrawRow
                // ignores this flag for the header.
                var rightAligned = properties.Select(property => property.PropertyType == typeof(decimal)
                    || Nullable.GetUnderlyingType(property.PropertyType) == typeof(decimal)).ToArray();
                // These cells come from ColumnRows and serve only to measure widths, so sibling
                // groups share identical column widths.
                var cells = tableGroup.ColumnRows.Select(result => properties
                    .Select(property => FormatValue(result, property, dateFormat, timeFormat, decimalPlaces)).ToArray()).ToArray();
                var widths = MeasureColumns(measurer, contentWidth, headers, boldFont, cells, bodyFont);
                var wrappedHeader = WrapRow(measurer, headers, boldFont, widths);
                // Example: a header whose tallest cell wraps to 2 lines is 2 * 11 + 2 * 3 = 28
                // points high.
                var headerTextHeight = wrappedHeader.Max(lines => lines.Count) * LineHeight + 2 * Padding;
                if (!isFirstGroup) page = AddPage(document, paperSize);
                isFirstGroup = false;
                // An algorithm group title spans two logical lines joined by a newline, and
                // WrapText splits them again.
                var groupLines = tableGroup.Title == null ? [] : WrapText(measurer, tableGroup.Title, boldFont, contentWidth);
                // The extra Padding matches the offset DrawPageHeader adds before drawing the header
                // row.
                var firstRowTop = TopMargin + titleLines.Count * TitleLineHeight
                    + groupLines.Count * LineHeight + Padding + headerTextHeight;
                // Line capacity of a fresh page below the header, counting a row's own top and
                // bottom padding. With pageBottom 571 and firstRowTop 124.35 this is floor(440.65
                // / 11) = 40.
                var availableRowLines = (int)Math.Floor((pageBottom - firstRowTop - 2 * Padding) / LineHeight);
                if (availableRowLines < 1) throw new InvalidOperationException(AppLanguage.T(
                        "Der Tabellenkopf passt nicht auf die PDF-Seite.",
                        "The table header does not fit on the PDF page.",
                        "L'intestazione della tabella non entra nella pagina PDF.",
                        "El encabezado de la tabla no cabe en la página PDF."));
                // Returns the page graphics left open so the rows below are drawn on the same
                // page.
                graphics = DrawPageHeader(page, titleLines, titleFont, groupLines, wrappedHeader, boldFont, widths, rightAligned);
                var y = firstRowTop;
                // Rows are drawn from Rows, while the columns came from ColumnRows.
                foreach (var result in tableGroup.Rows)
                {
                    var rowText = properties.Select(property => FormatValue(result, property, dateFormat, timeFormat, decimalPlaces)).ToArray();
                    var wrapped = WrapRow(measurer, rowText, bodyFont, widths);
                    // Only Form and StandardDeviation cells can carry a highlight; every other
                    // cell gets None.
                    var cellHighlights = properties.Select(property => GetCellHighlight(result, property.Name, highlight)).ToArray();
                    var lineCount = wrapped.Max(lines => lines.Count);
                    // A row whose wrapped text is taller than the remaining space is drawn in
                    // slices, advancing start by the lines drawn each pass.
                    for (var start = 0; start < lineCount; )
                    {
                        // Lines that still fit on the current page, after reserving the slice's
                        // own padding.
                        var fitLines = (int)Math.Floor((pageBottom - y - 2 * Padding) / LineHeight);
                        var remainingLines = lineCount - start;
                        // A new page starts when the current one can hold neither the rest of the
                        // row nor a full fresh page's worth. Example with availableRowLines 40: 5
                        // lines left and 3 fit means the row moves whole. 60 lines left with 10
                        // fitting moves it, draws 40, then puts the remaining 20 on a further
                        // page.
                        if (fitLines < Math.Min(remainingLines, availableRowLines))
                        {
                            // The old page's graphics is disposed before the next page and its
                            // graphics are created.
                            graphics.Dispose();
                            graphics = null;
                            page = AddPage(document, paperSize);
                            graphics = DrawPageHeader(page, titleLines, titleFont, groupLines, wrappedHeader, boldFont, widths, rightAligned);
                            y = firstRowTop;
                            // A freshly headed page offers exactly the capacity computed for this
                            // group.
                            fitLines = availableRowLines;
                        }
                        var count = Math.Min(remainingLines, fitLines);
                        // Each slice is drawn as its own bordered cell block, and DrawRow returns
                        // that block's height including padding.
                        y += DrawRow(graphics, y, widths, wrapped, start, count, bodyFont, rightAligned, false, cellHighlights, underlineFont);
                        start += count;
                    }
                }
                // Closed at the end of each group so the next group starts with a new page and
                // graphics.
                graphics.Dispose();
                graphics = null;
            }
        }
        finally
        {
            graphics?.Dispose();
        }
    }



    /// <summary>
    /// Writes table pages followed by trend pages into one document. An empty trendPages sequence
    /// throws before anything is saved.
    /// </summary>
    internal static void SaveCombined(string path, string title, PageSize paperSize,
        IReadOnlyList<QualificationResult> results, IReadOnlyList<string> columnNames,
        PdfGrouping grouping, PdfFormHighlight highlight, string dateFormat, int timeFormat,
        bool groupByAlgorithm, IEnumerable<TrendPdfPage> trendPages, bool overwrite = true,
        int decimalPlaces = NumberFormatting.DefaultDecimalPlaces)
    {
        using var document = new PdfDocument();
        document.Info.Title = title;
        AppendTable(document, title, paperSize, results, columnNames, grouping, highlight, dateFormat,
            timeFormat, groupByAlgorithm, decimalPlaces);
        // Runs after AppendTable, so the trend pages follow all table pages.
        AppendTrend(document, paperSize, title, trendPages);
        SaveAtomically(document, path, overwrite);
    }

    /// <summary>Writes a single trend page from already rendered chart images.
    /// No measurement computations happen here.</summary>
    internal static void SaveTrend(string path, string title, string probe, string tip, PageSize paperSize,
        byte[] offsetImage, byte[] formImage)
        => SaveTrend(path, title, paperSize,
            [new TrendPdfPage(probe, tip, offsetImage, formImage)]);

    /// <summary>
    /// Each TrendPdfPage becomes one page; the same title heads every page.
    /// </summary>
    internal static void SaveTrend(string path, string title, PageSize paperSize,
        IEnumerable<TrendPdfPage> pages, bool overwrite = true)
    {
        using var document = new PdfDocument();
        document.Info.Title = title;
        AppendTrend(document, paperSize, title, pages);
        SaveAtomically(document, path, overwrite);
    }

    private static void AppendTrend(PdfDocument document, PageSize paperSize, string title,
        IEnumerable<TrendPdfPage> pages)
    {
        // Pages are counted before and after, so the check still works when table pages already
        // exist in the document.
        var initialPageCount = document.PageCount;
        foreach (var trendPage in pages)
            DrawTrendPage(document, paperSize, title, trendPage);
        if (document.PageCount == initialPageCount)
            throw new ArgumentException("At least one trend page is required.", nameof(pages));
    }

    /// <summary>
    /// Lays out a heading of title, probe and tip lines, then fills the rest of the page down to
    /// the bottom margin with the chart images, stretched to the content width.
    /// </summary>
    private static void DrawTrendPage(PdfDocument document, PageSize paperSize, string title, TrendPdfPage trendPage)
    {
        var page = AddPage(document, paperSize);
        using var graphics = XGraphics.FromPdfPage(page);
        // The form chart is decoded first because every layout branch below draws it.
        using var formStream = new MemoryStream(trendPage.FormImage);
        using var formImage = XImage.FromStream(formStream);
        var titleFont = new XFont("Arial", 12, XFontStyleEx.Bold);
        var font = new XFont("Arial", 10);
        // Measures against this page's own graphics, unlike the table, which uses a separate
        // measure context.
        var measurer = new TextMeasurer(graphics);
        var contentWidth = page.Width.Point - 2 * Margin;
        var y = TopMargin;
        var probeLabel = AppLanguage.T("Tastername:", "Probe name:", "Nome tastatore:", "Nombre del palpador:");
        var tipLabel = AppLanguage.T("Tipname:", "Tip name:", "Nome punta:", "Nombre de la punta:");
        // Every line, even the 10-point probe and tip lines, advances by TitleLineHeight.
        foreach (var (text, lineFont) in new[] {
            (title, titleFont),
            ($"{probeLabel} {trendPage.Probe}", font),
            ($"{tipLabel} {trendPage.Tip}", font)})
            foreach (var line in WrapText(measurer, text, lineFont, contentWidth))
            {
                // Keeps at least 160 points above the bottom margin free for the charts, and
                // throws rather than letting heading lines crowd them out.
                if (y + TitleLineHeight > page.Height.Point - Margin - 160)
                    throw new InvalidOperationException(AppLanguage.T(
                        "Der Titel passt nicht auf die PDF-Seite.",
                        "The title does not fit on the PDF page.",
                        "Il titolo non entra nella pagina PDF.",
                        "El título no cabe en la página PDF."));
                graphics.DrawString(line, lineFont, XBrushes.Black, new XRect(Margin, y, contentWidth, TitleLineHeight),
                    XStringFormats.TopLeft);
                y += TitleLineHeight;
            }
        // Everything below the heading is shared among the charts, so their heights are fractions
        // of this value.
        var remainingHeight = page.Height.Point - Margin - y;
        // Three-chart layout: offset 45%, scanning radius 25%, form 30%. Example: 400 points give
        // 180, 100 and 120. With SingleChart the offset chart is skipped, and scanning radius and
        // form get 200 each.
        if (trendPage.ScanningRadiusImage is not null)
        {
            var offsetHeight = trendPage.SingleChart ? 0 : remainingHeight * 0.45;
            if (!trendPage.SingleChart)
            {
                using var offsetStream = new MemoryStream(trendPage.OffsetImage);
                using var offsetImage = XImage.FromStream(offsetStream);
                graphics.DrawImage(offsetImage, Margin, y, contentWidth, offsetHeight);
            }
            var scanningHeight = remainingHeight * (trendPage.SingleChart ? 0.5 : 0.25);
            using var scanningStream = new MemoryStream(trendPage.ScanningRadiusImage);
            using var scanningImage = XImage.FromStream(scanningStream);
            graphics.DrawImage(scanningImage, Margin, y + offsetHeight, contentWidth, scanningHeight);
            var formY = y + offsetHeight + scanningHeight;
            graphics.DrawImage(formImage, Margin, formY, contentWidth, remainingHeight - offsetHeight - scanningHeight);
            return;
        }
        // Without a scanning radius image, a single chart takes everything; otherwise offset gets
        // 60% and form 40%.
        if (trendPage.SingleChart)
        {
            // A single rendered chart uses the entire remaining page area.
            graphics.DrawImage(formImage, Margin, y, contentWidth, remainingHeight);
        }
        else
        {
            var offsetHeight = remainingHeight * 0.6;
            using var offsetStream = new MemoryStream(trendPage.OffsetImage);
            using var offsetImage = XImage.FromStream(offsetStream);
            graphics.DrawImage(offsetImage, Margin, y, contentWidth, offsetHeight);
            graphics.DrawImage(formImage, Margin, y + offsetHeight, contentWidth,
                remainingHeight - offsetHeight);
        }
    }

    /// <summary>
    /// Writes the document to a sibling temporary file, then moves it onto the target path.
    /// </summary>
    private static void SaveAtomically(PdfDocument document, string path, bool overwrite)
    {
        // Save a complete temporary file before replacing the target so a failed
        // save cannot replace a previously valid PDF.
        var temporaryPath = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            document.Save(temporaryPath);
            // With overwrite false, an existing target makes the move throw; the finally block
            // then removes the temporary file.
            File.Move(temporaryPath, path, overwrite);
        }
        finally
        {
            // After a successful move the temporary file no longer exists, so this only cleans up
            // after a failure.
            if (File.Exists(temporaryPath)) File.Delete(temporaryPath);
        }
    }

    /// <summary>
    /// Returns the table sections in drawing order. Without groupByAlgorithm it returns
    /// CreateConfiguredGroups directly. With it, rows are split by algorithm and each algorithm is
    /// subgrouped, with its title line prefixed.
    /// </summary>
    internal static List<PdfGroup> CreateGroups(QualificationResult[] rows, PdfGrouping grouping,
        string dateFormat, bool groupByAlgorithm = false)
    {
        // Reference and master probe rows are placed first in each displayed table.
        rows = rows.OrderByDescending(result => result.IsReferenceOrMasterProbe).ToArray();
        if (!groupByAlgorithm) return CreateConfiguredGroups(rows, grouping, dateFormat);
        // Subgroup each algorithm by the configured PDF table rule; algorithm groups
        // containing reference or master probe rows come first.
        return rows.GroupBy(result => result.QualificationAlgorithm, StringComparer.Ordinal)
            .OrderByDescending(group => group.Any(result => result.IsReferenceOrMasterProbe))
            .ThenBy(group => group.Key, StringComparer.CurrentCultureIgnoreCase).SelectMany(group =>
        {
            // Passed as ColumnRows, so every subgroup of one algorithm shows the same columns and
            // widths.
            var algorithmRows = group.ToArray();
            return CreateConfiguredGroups(algorithmRows, grouping, dateFormat).Select(configuredGroup => new PdfGroup(
                string.Join(Environment.NewLine, new[] {
                    AppLanguage.T("Qualifikationsalgorithmus: ", "Qualification algorithm: ",
                        "Algoritmo di qualificazione: ", "Algoritmo de calificación: ") + group.Key,
                    configuredGroup.Title
                }.Where(line => !string.IsNullOrEmpty(line))),
                configuredGroup.Rows, algorithmRows));
        }).ToList();
    }

    /// <summary>
    /// Splits rows by probe name or qualification date. Every resulting group keeps all rows as
    /// ColumnRows, so columns match across the sections.
    /// </summary>
    private static List<PdfGroup> CreateConfiguredGroups(QualificationResult[] rows, PdfGrouping grouping, string dateFormat)
    {
        // An empty input still yields one untitled group, so a header-only table is drawn.
        if (grouping == PdfGrouping.None || rows.Length == 0)
            return [new PdfGroup(null, rows, rows)];
        // GroupBy keeps first-occurrence order, so sections follow the row order, which has
        // reference and master rows first.
        return grouping switch
        {
            PdfGrouping.ProbeName => rows.GroupBy(result => result.ProbeName, StringComparer.Ordinal)
                .Select(group => new PdfGroup(
                    AppLanguage.T("Tastername: ", "Probe name: ", "Nome tastatore: ",
                        "Nombre del palpador: ") + group.Key, group.ToArray(), rows)).ToList(),
            PdfGrouping.QualificationDate => rows.GroupBy(result => result.QualificationDate)
                .Select(group => new PdfGroup(
                    AppLanguage.T("Datum: ", "Date: ", "Data: ", "Fecha: ") + group.Key.ToString(dateFormat, CultureInfo.CurrentCulture), group.ToArray(), rows)).ToList(),
            _ => throw new ArgumentOutOfRangeException(nameof(grouping))
        };
    }

    /// <summary>Preserves the existing configured column order, keeping only columns with data.</summary>
    internal static IReadOnlyList<string> GetPopulatedColumnNames(
        IReadOnlyList<QualificationResult> results, IReadOnlyList<string> columnNames)
        => columnNames.Where(name =>
        {
            // Names with no matching property are dropped, as are columns where no result has a
            // value.
            var property = typeof(QualificationResult).GetProperty(name);
            return property != null && results.Any(result => HasValue(property, result));
        }).ToArray();

    private static bool HasValue(PropertyInfo property, QualificationResult result)
    {
        var value = property.GetValue(result);
        // Null and whitespace-only strings count as empty. A decimal zero or a false boolean still
        // counts as data.
        return value is not null && (value is not string text || !string.IsNullOrWhiteSpace(text));
    }


    /// <summary>Returns the highlight for a table cell whose threshold is exceeded.</summary>
    internal static PdfFormHighlight GetCellHighlight(
        QualificationResult result, string columnName, PdfFormHighlight highlight)
    {
        // Any column other than these two never highlights, whatever the highlight setting.
        var shouldHighlight = columnName switch
        {
            nameof(QualificationResult.Form) => result.IsFormThresholdExceeded,
            nameof(QualificationResult.StandardDeviation) => result.IsStandardDeviationThresholdExceeded,
            _ => false
        };
        return shouldHighlight ? highlight : PdfFormHighlight.None;
    }

    private static string FormatValue(QualificationResult result, PropertyInfo property,
        string dateFormat, int timeFormat, int decimalPlaces)
    {
        // Dates and times use the caller's formats, and decimals use NumberFormatting. A nullable
        // decimal with a value boxes as decimal and takes the same path.
        var value = property.GetValue(result);
        if (property.Name == nameof(QualificationResult.QualificationDate) && value is DateTime date)
            return date.ToString(dateFormat, CultureInfo.CurrentCulture);
        if (property.Name == nameof(QualificationResult.QualificationTime) && value is TimeSpan time)
            return FormatTime(time, timeFormat);
        if (value is decimal number) return NumberFormatting.Format(number, decimalPlaces);
        return Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
    }

    internal static string FormatTime(TimeSpan value, int timeFormat)
    {
        // Anchoring at DateTime.MinValue shows only the time of day for formats 1 to 4, so 25:30
        // renders as 01:30:00 with format 1. Any other number falls back to the constant "c"
        // format, which keeps a day part, such as 1.01:30:00.
        var moment = DateTime.MinValue.Add(value);
        return timeFormat switch
        {
            1 => moment.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            2 => moment.ToString("HH:mm", CultureInfo.InvariantCulture),
            3 => moment.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture),
            4 => moment.ToString("hh:mm tt", CultureInfo.InvariantCulture),
            _ => value.ToString("c", CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// Every page, table or trend, is set to landscape at the chosen paper size.
    /// </summary>
    private static PdfPage AddPage(PdfDocument document, PageSize paperSize)
    {
        var page = document.AddPage();
        page.Size = paperSize;
        page.Orientation = PageOrientation.Landscape;
        return page;
    }

    /// <summary>
    /// Builds two width lists per column. The minimum is the widest single word plus padding, taken
    /// over the header and every cell line. The preferred width is the full text width plus
    /// padding, capped at 150 points but never below the minimum. AllocateColumnWidths then fits
    /// both lists into the available width.
    /// </summary>
    private static double[] MeasureColumns(TextMeasurer measurer, double availableWidth,
        string[] headers, XFont headerFont, string[][] rows, XFont bodyFont)
    {
        // The header and every long word must fit without hyphenation.
        // The 25-point floor is used only when it fits; otherwise every column
        // receives an equal share of the printable width as its floor.
        var minimum = Math.Min(25, availableWidth / headers.Length);
        // Minimums come from whole words, so a long word is never broken while the minimums still
        // fit.
        var minimumWidths = headers.Select(header =>
            Math.Max(minimum, MeasureWords(measurer, header, headerFont))).ToArray();
        var widths = headers.Select((header, index) => Math.Max(minimumWidths[index],
            Math.Min(150, measurer.Width(header, headerFont) + 2 * Padding))).ToArray();
        foreach (var row in rows)
        {
            for (var index = 0; index < row.Length; index++)
            {
                var value = row[index];
                // Each logical line of a cell is measured separately, since an explicit line break
                // already wraps there.
                foreach (var line in SplitLines(value))
                {
                    minimumWidths[index] = Math.Max(minimumWidths[index], MeasureWords(measurer, line, bodyFont));
                    widths[index] = Math.Max(widths[index], Math.Min(150, measurer.Width(line, bodyFont) + 2 * Padding));
                }
                // A single word wider than 150 points still raises the preferred width to its
                // minimum.
                widths[index] = Math.Max(widths[index], minimumWidths[index]);
            }
        }
        return AllocateColumnWidths(availableWidth, widths, minimumWidths);
    }

    /// <summary>Preserves preferred widths when they fit. Otherwise it interpolates between minimum
    /// and preferred widths, or compresses the minimum widths proportionally above a common floor.</summary>
    internal static double[] AllocateColumnWidths(double availableWidth,
        IReadOnlyList<double> preferredWidths, IReadOnlyList<double> minimumWidths)
    {
        // Both lists must have the same number of entries, and at least one.
        if (preferredWidths.Count == 0 || preferredWidths.Count != minimumWidths.Count)
            throw new ArgumentException("Preferred and minimum column widths must have the same non-zero count.");
        var preferredTotal = preferredWidths.Sum();
        if (preferredTotal <= availableWidth) return preferredWidths.ToArray();

        var minimumTotal = minimumWidths.Sum();
        if (minimumTotal <= availableWidth)
        {
            // Example: available 600, preferred total 800, minimum total 400 give expansion 0.5. A
            // column with minimum 50 and preferred 130 then receives 90.
            var expansion = (availableWidth - minimumTotal) / (preferredTotal - minimumTotal);
            return preferredWidths.Select((width, index) => minimumWidths[index] + (width - minimumWidths[index]) * expansion).ToArray();
        }

        // Very wide tables may not all fit their minimum widths.
        // Keep the 25-point floor as long as it fits; on narrow pages divide
        // space equally and compress the widths above the floor proportionally.
        var floor = Math.Min(25, availableWidth / preferredWidths.Count);
        var measurementSlack = minimumWidths.Select(width => Math.Max(0, width - floor)).ToArray();
        var distributable = availableWidth - floor * preferredWidths.Count;
        var totalSlack = measurementSlack.Sum();
        // Reached when every minimum is at or below the floor; the columns then split the width
        // equally.
        if (totalSlack == 0) return Enumerable.Repeat(availableWidth / preferredWidths.Count, preferredWidths.Count).ToArray();
        var compressionFactor = distributable / totalSlack;
        // Example: available 300 over 10 columns gives floor 25, distributable 50. With total
        // slack 200 the factor is 0.25, so a column with minimum 65 gets 25 + 40 * 0.25 = 35. The
        // widths always sum to the available width.
        return measurementSlack.Select(width => floor + width * compressionFactor).ToArray();
    }
    /// <summary>
    /// Splits on spaces only, so text without spaces is measured as one word.
    /// </summary>
    private static double MeasureWords(TextMeasurer measurer, string text, XFont font) =>
        text.Split(' ').Max(word => measurer.Width(word, font)) + 2 * Padding;

    /// <summary>
    /// Draws the title lines, group lines and header row from TopMargin down, and returns the
    /// graphics open for the body rows.
    /// </summary>
    private static XGraphics DrawPageHeader(PdfPage page, List<string> titleLines, XFont titleFont,
        List<string> groupLines, List<string>[] header, XFont headerFont, double[] widths, bool[] rightAligned)
    {
        var graphics = XGraphics.FromPdfPage(page);
        var y = TopMargin;
        foreach (var titleLine in titleLines)
        {
            graphics.DrawString(titleLine, titleFont, XBrushes.Black,
                new XRect(Margin, y, page.Width.Point - 2 * Margin, TitleLineHeight), XStringFormats.TopLeft);
            y += TitleLineHeight;
        }
        foreach (var groupLine in groupLines)
        {
            graphics.DrawString(groupLine, headerFont, XBrushes.Black,
                new XRect(Margin, y, page.Width.Point - 2 * Margin, LineHeight), XStringFormats.TopLeft);
            y += LineHeight;
        }
        // Starting Padding below the group lines matches the firstRowTop arithmetic in
        // AppendTable.
        DrawRow(graphics, y + Padding, widths, header, 0, header.Max(lines => lines.Count), headerFont, rightAligned, true);
        return graphics;
    }

    /// <summary>
    /// Every cell in the row gets the same height from count, so shorter cells leave blank space.
    /// Returns that height so the caller can advance y.
    /// </summary>
    private static double DrawRow(XGraphics graphics, double y, double[] widths, List<string>[] cells,
        int firstLine, int count, XFont font, bool[] rightAligned, bool isHeader,
        PdfFormHighlight[]? cellHighlights = null, XFont? underlineFont = null)
    {
        var height = count * LineHeight + 2 * Padding;
        var x = Margin;
        for (var index = 0; index < widths.Length; index++)
        {
            var rect = new XRect(x, y, widths[index], height);
            // Header cells are filled grey before the border is drawn, so the border stays visible
            // on top.
            if (isHeader) graphics.DrawRectangle(XBrushes.Gainsboro, rect);
            graphics.DrawRectangle(XPens.Gray, rect);
            var alignment = !isHeader && rightAligned[index] ? XStringFormats.TopRight : XStringFormats.TopLeft;
            var highlight = cellHighlights?[index] ?? PdfFormHighlight.None;
            // Without an underline font supplied, an Underline highlight draws with the normal
            // font.
            var cellFont = highlight == PdfFormHighlight.Underline ? underlineFont ?? font : font;
            var brush = highlight == PdfFormHighlight.Red ? XBrushes.Red : XBrushes.Black;
            // Draws only the slice firstLine to firstLine + count that this cell actually has.
            for (var line = firstLine; line < Math.Min(firstLine + count, cells[index].Count); line++)
            {
                var textRect = new XRect(x + Padding, y + Padding + (line - firstLine) * LineHeight,
                    widths[index] - 2 * Padding, LineHeight);
                graphics.DrawString(cells[index][line], cellFont, brush, textRect, alignment);
            }
            x += widths[index];
        }
        return height;
    }

    /// <summary>
    /// Each cell wraps to its column width minus the padding on both sides.
    /// </summary>
    private static List<string>[] WrapRow(TextMeasurer measurer, string[] row, XFont font, double[] widths) =>
        row.Select((value, index) => WrapText(measurer, value, font, widths[index] - 2 * Padding)).ToArray();

    /// <summary>
    /// Wraps each logical line to the width, preferring to break at the last space within the
    /// longest fitting prefix. An empty logical line still yields an empty entry, so blank lines
    /// keep their height.
    /// </summary>
    private static List<string> WrapText(TextMeasurer measurer, string value, XFont font, double width)
    {
        var lines = new List<string>();
        foreach (var logicalLine in SplitLines(value))
        {
            var remaining = logicalLine;
            while (measurer.Width(remaining, font) > width)
            {
                // Binary search over text element boundaries for the longest
                // prefix that still fits the available width.
                var clusters = StringInfo.ParseCombiningCharacters(remaining);
                // clusters[mid] is the end of a prefix holding mid elements. Searching 1 to Length
                // - 1 covers every proper prefix, e.g. 1 to 5 elements of a 6-element line.
                var low = 1;
                var high = clusters.Length - 1;
                // At least the first text element is always taken so an
                // unexpectedly narrow column cannot stall PDF generation.
                var split = clusters.Length > 1 ? clusters[1] : remaining.Length;
                while (low <= high)
                {
                    var mid = (low + high) / 2;
                    if (measurer.Width(remaining[..clusters[mid]], font) <= width)
                    {
                        split = clusters[mid];
                        low = mid + 1;
                    }
                    else high = mid - 1;
                }
                // Searches the whole fitting prefix backward from split - 1. A space at index 0 is
                // ignored because breaking there would emit an empty line.
                var whitespace = remaining.LastIndexOf(' ', split - 1, split);
                if (whitespace > 0) split = whitespace;
                lines.Add(remaining[..split].TrimEnd());
                // Leading spaces are dropped, so the next line does not start with the break
                // space.
                remaining = remaining[split..].TrimStart();
            }
            lines.Add(remaining);
        }
        return lines;
    }

    /// <summary>
    /// Normalises CRLF and lone CR to LF, and turns tabs into single spaces before splitting.
    /// </summary>
    private static string[] SplitLines(string text) =>
        text.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\t', ' ').Split('\n');

    /// <summary>
    /// A null Title draws no group line. Rows are drawn, while ColumnRows decide the visible
    /// columns and their widths.
    /// </summary>
    internal sealed record PdfGroup(string? Title, QualificationResult[] Rows, QualificationResult[] ColumnRows);

    /// <summary>
    /// Caches string widths per font and text, so repeated cell values and repeated wrapping probes
    /// are measured only once.
    /// </summary>
    private sealed class TextMeasurer(XGraphics graphics)
    {
        private readonly Dictionary<(XFont Font, string Text), double> _cache = new();
        public double Width(string text, XFont font)
        {
            if (_cache.TryGetValue((font, text), out var cached)) return cached;
            var width = graphics.MeasureString(text, font).Width;
            // Once the cache grows past 100,000 entries it is emptied in one step to bound its
            // memory.
            if (_cache.Count > 100_000) _cache.Clear();
            _cache[(font, text)] = width;
            return width;
        }
    }
}
