/*
 * Tests QualificationPdfExporter. The tests for Save, SaveTrend and SaveCombined reopen the
 * written PDF with the PdfSharp reader and count its pages. The tests for CreateGroups,
 * AllocateColumnWidths, GetPopulatedColumnNames and GetCellHighlight call these helpers directly
 * and check their results. The records come from ProbeQualificationDataTests.Result, imported
 * statically, so both test classes build them the same way.
 */
using PdfSharp;
using PdfSharp.Pdf.IO;
using static ProbeQualificationViewer.ProbeQualificationDataTests;

namespace ProbeQualificationViewer;

public class QualificationPdfExporterTests
{
    // A 2 x 2 red PNG, enough for a chart image.
    private static readonly byte[] Png = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==");

    private static readonly string[] Columns = ["QualificationDate", "QualificationTime", "ProbeName", "Form", "StandardDeviation"];

    /// <summary>
    /// Import mode opens the file only to read its pages, and the page count is all these tests
    /// need.
    /// </summary>
    private static int PageCount(string path) => PdfReader.Open(path, PdfDocumentOpenMode.Import).PageCount;

    /// <summary>
    /// Form is index/1000 against a threshold of 0.01: Probe0 to Probe10 stay within it, and from
    /// Probe11 (0.011) on the form is exceeded, so highlighted cells are drawn too.
    /// </summary>
    private static QualificationResult[] Rows(int count) => Enumerable.Range(0, count)
        .Select(index => Result("Probe" + index, form: index / 1000m, formThreshold: 0.01m)).ToArray();

    [Fact]
    public void Save_WritesAReadableTableThatBreaksOntoMorePages()
    {
        var path = TestSetup.TempFile(".pdf");

        // Eighty rows are more than one A4 page holds, so more than one page is expected;
        // algorithm grouping is on even though every row uses "Standard".
        QualificationPdfExporter.Save(path, "Results", PageSize.A4, Rows(80), Columns, PdfGrouping.None,
            PdfFormHighlight.Red, "yyyy-MM-dd", 1, groupByAlgorithm: true);

        Assert.True(PageCount(path) > 1);
    }

    [Fact]
    public void SaveTrend_WritesAPagePerCombinationAndRefusesNone()
    {
        var path = TestSetup.TempFile(".pdf");

        // The second page has an empty first image, SingleChart set and an extra scanning-radius
        // image; each form of page is expected to give exactly one page.
        QualificationPdfExporter.SaveTrend(path, "Trend", PageSize.A4, [
            new QualificationPdfExporter.TrendPdfPage("P1", "T1", Png, Png),
            new QualificationPdfExporter.TrendPdfPage("P1", "T2", [], Png, SingleChart: true, ScanningRadiusImage: Png)]);

        Assert.Equal(2, PageCount(path));
        var empty = TestSetup.TempFile(".pdf");
        // An empty page list is refused before anything is written, so no file appears at the
        // path.
        Assert.Throws<ArgumentException>(() => QualificationPdfExporter.SaveTrend(empty, "Trend", PageSize.A4, []));
        Assert.False(File.Exists(empty));
    }

    [Fact]
    public void SaveCombined_PutsTheTrendPagesAfterTheTable()
    {
        var path = TestSetup.TempFile(".pdf");

        // Grouping by probe name starts each of the three probes on a new page, and the one trend
        // page follows: four pages in all.
        QualificationPdfExporter.SaveCombined(path, "Both", PageSize.Letter, Rows(3), Columns, PdfGrouping.ProbeName,
            PdfFormHighlight.None, "d", 0, false, [new QualificationPdfExporter.TrendPdfPage("P", "T", Png, Png)]);

        Assert.Equal(4, PageCount(path));
    }

    [Fact]
    public void Save_WithoutOverwriteKeepsTheExistingFileAndLeavesNoTemporaryFile()
    {
        // The temporary name is used as a folder, so the test can check afterwards that the folder
        // holds only the original file.
        var folder = Directory.CreateDirectory(TestSetup.TempFile("")).FullName;
        var path = Path.Combine(folder, "out.pdf");
        File.WriteAllText(path, "old");

        // With overwrite false, an existing file is expected to make the save fail with
        // IOException and to leave no temporary file behind.
        Assert.Throws<IOException>(() => QualificationPdfExporter.Save(path, "Results", PageSize.A4, Rows(1),
            Columns, PdfGrouping.None, PdfFormHighlight.None, "d", 0, overwrite: false));

        Assert.Equal("old", File.ReadAllText(path));
        Assert.Equal([path], Directory.GetFiles(folder));
    }

    [Fact]
    public void Save_RefusesWhenNoSelectedColumnHoldsData()
    {
        // Result never sets ScanningRadiusDeviation, so the only selected column has no data in
        // any row.
        var exception = Assert.Throws<InvalidOperationException>(() => QualificationPdfExporter.Save(
            TestSetup.TempFile(".pdf"), "Results", PageSize.A4, Rows(2), ["ScanningRadiusDeviation"],
            PdfGrouping.None, PdfFormHighlight.None, "d", 0));

        Assert.Equal("At least one selected PDF column must contain data for each section.", exception.Message);
    }

    [Fact]
    public void CreateGroups_PutsReferenceRowsFirstAndGroupsByProbeOrDate()
    {
        // The expected titles below are formatted from these same local values.
        var day1 = new DateTimeOffset(2026, 3, 2, 8, 0, 0, TimeSpan.Zero).ToLocalTime();
        QualificationResult[] rows = [Result("P1", timestamp: day1), Result("RefProbe", timestamp: day1.AddDays(1)), Result("P1", timestamp: day1.AddDays(1))];

        // Without grouping there is one untitled section, and the RefProbe row is expected to move
        // ahead of the P1 row that was given first.
        var none = Assert.Single(QualificationPdfExporter.CreateGroups(rows, PdfGrouping.None, "yyyy-MM-dd"));
        Assert.Null(none.Title);
        Assert.Equal("RefProbe", none.Rows[0].ProbeName);

        var byProbe = QualificationPdfExporter.CreateGroups(rows, PdfGrouping.ProbeName, "yyyy-MM-dd");
        Assert.Equal(["Probe name: RefProbe", "Probe name: P1"], byProbe.Select(group => group.Title));
        Assert.Equal(2, byProbe[1].Rows.Length);
        // The P1 section holds its two rows, but ColumnRows holds all three rows, so the columns
        // are expected to be judged on every row and not only on that section's rows.
        Assert.Equal(3, byProbe[1].ColumnRows.Length);

        var byDate = QualificationPdfExporter.CreateGroups(rows, PdfGrouping.QualificationDate, "yyyy-MM-dd");
        // The later day is expected first; it is the day that holds the RefProbe row.
        Assert.Equal(["Date: " + day1.AddDays(1).ToString("yyyy-MM-dd"), "Date: " + day1.ToString("yyyy-MM-dd")],
            byDate.Select(group => group.Title));
    }

    [Fact]
    public void CreateGroups_ByAlgorithmTitlesEachSectionAndSharesItsColumnRows()
    {
        QualificationResult[] rows = [Result("P1", "Standard"), Result("P2", "Standard"), Result("MasterX", "FastCal")];

        // With algorithm grouping, each title gets an algorithm line above the probe line, and the
        // FastCal section with MasterX is expected first.
        var groups = QualificationPdfExporter.CreateGroups(rows, PdfGrouping.ProbeName, "d", groupByAlgorithm: true);

        Assert.Equal([
            "Qualification algorithm: FastCal" + Environment.NewLine + "Probe name: MasterX",
            "Qualification algorithm: Standard" + Environment.NewLine + "Probe name: P1",
            "Qualification algorithm: Standard" + Environment.NewLine + "Probe name: P2"],
            groups.Select(group => group.Title));
        Assert.Single(groups[1].Rows);
        // P1's section has one row but two ColumnRows, the two Standard rows, so here the columns
        // are judged per algorithm.
        Assert.Equal(2, groups[1].ColumnRows.Length);
        Assert.Equal("Qualification algorithm: Standard",
            QualificationPdfExporter.CreateGroups(rows, PdfGrouping.None, "d", true)[1].Title);
    }

    [Fact]
    public void AllocateColumnWidths_KeepsInterpolatesOrCompresses()
    {
        // The preferred widths, 50 + 60 = 110, fit in 200, so they are kept as given.
        Assert.Equal([50d, 60d], QualificationPdfExporter.AllocateColumnWidths(200, [50, 60], [20, 20]));
        // 600 preferred does not fit in 400, but the 200 of minimums does; 400 lies halfway
        // between 200 and 600, so each column gets halfway between 100 and 300, that is 200.
        Assert.Equal([200d, 200d], QualificationPdfExporter.AllocateColumnWidths(400, [300, 300], [100, 100]));
        // Minimums of 100 and 50 on 100 points: a floor of 25 each, the rest split by the excess.
        Assert.Equal([62.5, 37.5], QualificationPdfExporter.AllocateColumnWidths(100, [300, 300], [100, 50]));
        // A preferred list and a minimum list of different lengths are refused.
        Assert.Throws<ArgumentException>(() => QualificationPdfExporter.AllocateColumnWidths(100, [1], [1, 2]));
    }

    [Fact]
    public void GetPopulatedColumnNames_KeepsTheOrderOfColumnsWithData()
    {
        QualificationResult[] rows = [Result(form: 1m), Result()];

        // Sigma and StandardDeviation have no value in either row and "Unknown" is no property, so
        // only Form and ProbeName remain, in the order given.
        Assert.Equal(["Form", "ProbeName"], QualificationPdfExporter.GetPopulatedColumnNames(
            rows, ["Form", "Sigma", "Unknown", "ProbeName", "StandardDeviation"]));
    }

    [Fact]
    public void GetCellHighlight_MarksOnlyExceededFormAndStandardDeviationCells()
    {
        var formExceeded = Result(form: 2m, formThreshold: 1m);
        var laser = Result(algorithm: "LineLaserQualification", standardDeviation: 2m, standardDeviationThreshold: 1m);

        // Only the Form cell of a row over its form threshold is marked; the other columns of that
        // row stay plain.
        Assert.Equal(PdfFormHighlight.Red, QualificationPdfExporter.GetCellHighlight(formExceeded, "Form", PdfFormHighlight.Red));
        Assert.Equal(PdfFormHighlight.None, QualificationPdfExporter.GetCellHighlight(formExceeded, "Sigma", PdfFormHighlight.Red));
        Assert.Equal(PdfFormHighlight.None, QualificationPdfExporter.GetCellHighlight(Result(form: 1m, formThreshold: 1m), "Form", PdfFormHighlight.Red));
        // The mark returned is the one passed in, here Underline, for a line-laser row over its
        // standard-deviation threshold.
        Assert.Equal(PdfFormHighlight.Underline, QualificationPdfExporter.GetCellHighlight(laser, "StandardDeviation", PdfFormHighlight.Underline));
    }
}
