/*
 * Checks StartupOptions.Parse against sample command lines. Valid ones must give inputs and
 * outputs as full paths, and invalid ones must throw ArgumentException with an exact message.
 */
namespace ProbeQualificationViewer;

public class StartupOptionsTests
{
    [Fact]
    public void Parse_ReadsInputsAndOutputsAsFullPaths()
    {
        // A.CSV repeats a.csv with different case, and only two inputs are expected, so repeated
        // inputs are dropped without regard to case and the first spelling is kept.
        var options = StartupOptions.Parse(["a.csv", "b.csv", "A.CSV", "--combined-pdf", "out.pdf", "--exit-after-export"]);

        Assert.Equal([Path.GetFullPath("a.csv"), Path.GetFullPath("b.csv")], options.InputPaths);
        Assert.Equal(Path.GetFullPath("out.pdf"), options.CombinedPdfPath);
        Assert.Null(options.TablePdfPath);
        Assert.Null(options.TrendPdfPath);
        Assert.True(options.ExitAfterExport);
        // An empty command line is valid and gives no inputs instead of an error.
        Assert.Empty(StartupOptions.Parse([]).InputPaths);
    }

    [Fact]
    public void Parse_TakesEverythingAfterDoubleDashAsInput()
    {
        // After the first --, option names and a second -- are both taken as file names.
        var options = StartupOptions.Parse(["--", "--table-pdf", "--"]);

        Assert.Equal([Path.GetFullPath("--table-pdf"), Path.GetFullPath("--")], options.InputPaths);
        Assert.Null(options.TablePdfPath);
    }

    /// <summary>
    /// The first value is the exact message and the rest become args. "--trend-pdf" followed by
    /// "--exit-after-export" shows that an option name is not taken as a path. "./O.PDF" against
    /// "o.pdf" shows that output paths are compared after resolving to full paths and without
    /// regard to case.
    /// </summary>
    [Theory]
    [InlineData("Missing PDF path after: --table-pdf", "a.csv", "--table-pdf")]
    [InlineData("Missing PDF path after: --trend-pdf", "a.csv", "--trend-pdf", "--exit-after-export")]
    [InlineData("Option specified more than once: --trend-pdf", "a.csv", "--trend-pdf", "x.pdf", "--trend-pdf", "y.pdf")]
    [InlineData("Option specified more than once: --exit-after-export", "a.csv", "--table-pdf", "x.pdf", "--exit-after-export", "--exit-after-export")]
    [InlineData("Unknown argument: --bogus", "a.csv", "--bogus")]
    [InlineData("At least one input file is required for PDF export.", "--table-pdf", "x.pdf")]
    [InlineData("The combined PDF output cannot be used with separate PDF outputs.", "a.csv", "--combined-pdf", "c.pdf", "--table-pdf", "t.pdf")]
    [InlineData("--exit-after-export requires at least one PDF output.", "a.csv", "--exit-after-export")]
    [InlineData("The PDF output paths must be different.", "a.csv", "--table-pdf", "o.pdf", "--trend-pdf", "./O.PDF")]
    [InlineData("The imported file must not be overwritten.", "a.csv", "--table-pdf", "A.csv")]
    public void Parse_RefusesBadArguments(string message, params string[] args) =>
        Assert.Equal(message, Assert.Throws<ArgumentException>(() => StartupOptions.Parse(args)).Message);
}
