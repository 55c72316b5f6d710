/*
 * Tests QualificationResultCollection.LoadFromFile and DetectSeparators on CSV files written to
 * temporary paths, and the threshold and reference-probe flags of QualificationResult. WriteFile
 * turns the shared Header and Row templates into real files by putting the chosen field and
 * decimal separators in place of the placeholders, so one template serves every separator pair.
 * Result builds a record with fixed values for every field not under test, and the PDF exporter
 * tests use it too.
 */
namespace ProbeQualificationViewer;

public class ProbeQualificationDataTests
{
    // '|' stands for the field separator and '#' for the decimal separator.
    private const string Header = "time_stamp|probe_name|tip_name|sphere_name|sphere_diameter|MoveSpeed|Retract|ShrinkElevationAngle|form|offsetActualX|offsetActualY|offsetActualZ|qualificationAlgorithm|quality|radiusDeviation|sigma";
    /// <summary>
    /// Holds one value for each of the 16 header columns; offsetActualZ is left blank so that the
    /// tests can check a blank optional field.
    /// </summary>
    private const string Row = "2026-03-02 08:15:00|ProbeA|T1|Sphere|25#4|10|2|0|0#0012|0#1|-0#2||Standard|1|0#001|0#0005";

    internal static string WriteFile(string field, string @decimal, params string[] lines)
    {
        var path = TestSetup.TempFile(".csv");
        // Each line is rewritten on its own: with ';' and ',' the value 25#4 becomes 25,4 and the
        // fields are joined by ';'.
        File.WriteAllLines(path, lines.Select(line => line.Replace("|", field).Replace("#", @decimal)));
        return path;
    }

    [Theory]
    [InlineData(";", ",")]
    [InlineData(",", ".")]
    public void LoadFromFile_ReadsRowsWithTheGivenSeparators(string field, string @decimal)
    {
        // The first row fills the two extra columns with a threshold and true; the second leaves
        // both blank, and both are expected to read as null.
        var path = WriteFile(field, @decimal, Header + "|FormDeviationThreshold|UseTraxResultsIfAvailable",
            Row + "|0#002|true", Row.Replace("ProbeA", "ProbeB") + "||");

        // The separators are passed in, so this test does not depend on separator detection.
        var results = QualificationResultCollection.LoadFromFile(path, field, @decimal);

        Assert.Equal(2, results.Count);
        var first = results[0];
        // The timestamp carries no offset in the file and is compared as local time.
        Assert.Equal(new DateTime(2026, 3, 2, 8, 15, 0), first.Timestamp.LocalDateTime);
        Assert.Equal(("ProbeA", "T1", "Standard"), (first.ProbeName, first.TipName, first.QualificationAlgorithm));
        Assert.Equal(25.4m, first.SphereDiameter);
        Assert.Equal(-0.2m, first.OffsetActualY);
        Assert.Equal(0.002m, first.FormDeviationThreshold);
        Assert.True(first.UseTraxResultsIfAvailable);
        // A blank optional field and a column the file lacks both give null.
        Assert.Null(first.OffsetActualZ);
        Assert.Null(first.ScanningRadiusDeviation);
        Assert.Null(results[1].FormDeviationThreshold);
        Assert.Null(results[1].UseTraxResultsIfAvailable);
    }

    [Theory]
    [InlineData("time_stamp|probe_name", Row, "Required column 'tip_name' is missing.")]
    [InlineData(Header, Row + "|extra", "Line 2: expected 16 fields, found 17.")]
    [InlineData(Header, "2026-03-02 08:15:00|ProbeA|T1|Sphere|x|10|2|0|0|0|0|0|Standard|1|0|0", "Line 2: invalid decimal number in column 'sphere_diameter': 'x'.")]
    [InlineData(Header, "2026-03-02 08:15:00|ProbeA|T1|Sphere|25|10|2|0|0|0|0|0|Standard|1|0|zz", "Line 2: invalid decimal number in column 'sigma': 'zz'.")]
    [InlineData(Header, "2026-03-02 08:15:00| |T1|Sphere|25|10|2|0|0|0|0|0|Standard|1|0|0", "Line 2: column 'probe_name' is empty.")]
    [InlineData(Header + "|UseTraxResultsIfAvailable", Row + "|maybe", "Line 2: invalid Boolean value in column 'UseTraxResultsIfAvailable': 'maybe'.")]
    [InlineData(Header, "yesterday|ProbeA|T1|Sphere|25|10|2|0|0|0|0|0|Standard|1|0|0", "Line 2: invalid timestamp in column 'time_stamp': 'yesterday'.")]
    [InlineData(Header + "|form", Row + "|1", "Invalid or duplicate column name in column 17.")]
    public void LoadFromFile_RefusesBadContentNamingTheLine(string header, string row, string message)
    {
        var path = WriteFile(";", ".", header, row);

        var exception = Assert.Throws<FormatException>(() => QualificationResultCollection.LoadFromFile(path));
        Assert.Equal(message, exception.Message);
    }

    [Fact]
    public void LoadFromFile_RefusesAnEmptyFileAndBadArguments()
    {
        // The file has no lines at all, not even a header.
        var empty = WriteFile(";", ".");

        Assert.Equal("The file contains no header row.",
            Assert.Throws<FormatException>(() => QualificationResultCollection.LoadFromFile(empty)).Message);
        // A blank path, a '|' field separator and a decimal separator equal to the field separator
        // are each expected to throw ArgumentException.
        Assert.Throws<ArgumentException>(() => QualificationResultCollection.LoadFromFile(" "));
        Assert.Throws<ArgumentException>(() => QualificationResultCollection.LoadFromFile(empty, "|"));
        Assert.Throws<ArgumentException>(() => QualificationResultCollection.LoadFromFile(empty, ";", ";"));
    }

    [Fact]
    public void DetectSeparators_FindsTheSeparatorsOfAClearFile()
    {
        // Each file holds the header and a row with decimal values, so both separators can be
        // found.
        Assert.Equal((";", ","), QualificationResultCollection.DetectSeparators(WriteFile(";", ",", Header, Row)));
        Assert.Equal(("\t", "."), QualificationResultCollection.DetectSeparators(WriteFile("\t", ".", Header, Row)));
    }

    [Fact]
    public void DetectSeparators_GivesNothingWhenTwoSeparatorsFitTheHeader()
    {
        // Split at ';' the header holds every column once, and split at ',' as well.
        var header = Header.Replace("|", ";") + ";x," + Header.Replace("|", ",");

        // When the header fits two field separators, detection gives null for both instead of
        // picking one.
        Assert.Equal((null, null), QualificationResultCollection.DetectSeparators(WriteFile(";", ".", header)));
    }

    [Fact]
    public void DetectSeparators_LeavesTheDecimalSeparatorOpenForWholeNumbers()
    {
        // Every number in this row is whole, so nothing in the file shows which decimal separator
        // is in use.
        var row = "2026-03-02 08:15:00|ProbeA|T1|Sphere|25|10|2|0|0|0|0|0|Standard|1|0|0";

        Assert.Equal((";", (string?)null), QualificationResultCollection.DetectSeparators(WriteFile(";", ".", Header, row)));
    }

    /// <summary>
    /// Builds a record with fixed values for the fields not under test; the two standard-deviation
    /// values go in by name at the end of the constructor call.
    /// </summary>
    internal static QualificationResult Result(string probe = "Probe", string algorithm = "Standard",
        decimal? form = null, decimal? formThreshold = null, decimal? standardDeviation = null,
        decimal? standardDeviationThreshold = null, DateTimeOffset? timestamp = null, string tip = "T1") =>
        new(timestamp ?? new DateTimeOffset(2026, 3, 2, 8, 0, 0, TimeSpan.Zero), probe, tip, "Sphere", 25m,
            formThreshold, 10m, 2m, 0m, form, null, null, null, algorithm, 1m, null, null,
            standardDeviationThreshold: standardDeviationThreshold, standardDeviation: standardDeviation);

    /// <summary>
    /// "ref" inside the word "Preference" is expected not to mark a probe, while "TipRef2",
    /// "MasterProbe_01" and "probe-referenz" are.
    /// </summary>
    [Theory]
    [InlineData("TipRef2", true)]
    [InlineData("MasterProbe_01", true)]
    [InlineData("probe-referenz", true)]
    [InlineData("Preference", false)]
    [InlineData("Probe1", false)]
    public void ReferenceOrMasterProbe_IsMarkedByNameToken(string name, bool expected) =>
        Assert.Equal(expected, Result(name).IsReferenceOrMasterProbe);

    [Fact]
    public void Thresholds_CountOnlyValuesAboveThemAndStandardDeviationOnlyForLineLaser()
    {
        // Only a value strictly above its threshold counts: 0.0021 over 0.002 is exceeded, an
        // equal value is not, and a form without a threshold is never exceeded.
        Assert.True(Result(form: 0.0021m, formThreshold: 0.002m).IsFormThresholdExceeded);
        Assert.False(Result(form: 0.002m, formThreshold: 0.002m).IsFormThresholdExceeded);
        Assert.False(Result(form: 0.5m).IsFormThresholdExceeded);

        // Standard deviation is only checked for the LineLaserQualification algorithm; FastCal
        // with the same values is not flagged.
        Assert.True(Result(algorithm: "LineLaserQualification", standardDeviation: 2m, standardDeviationThreshold: 1m).IsStandardDeviationThresholdExceeded);
        Assert.False(Result(algorithm: "LineLaserQualification", standardDeviation: 1m, standardDeviationThreshold: 1m).IsStandardDeviationThresholdExceeded);
        Assert.False(Result(algorithm: "FastCal", standardDeviation: 2m, standardDeviationThreshold: 1m).IsStandardDeviationThresholdExceeded);
    }
}
