/*
 * Checks four helpers with xUnit: ColumnLayout's parsing and serializing of signed column lists,
 * OptionalResultColumns' split between nullable result values and the rest, NumberFormatting's
 * rounding and clamping, and AppLanguage.T's choice of text by the static Code. AppLanguage.Code
 * is shared state that later tests read, so each test that sets it puts "en" back in a finally
 * block, even when an assertion fails.
 */
using System.Globalization;

namespace ProbeQualificationViewer;

public class LayoutFormattingLanguageTests
{
    [Fact]
    public void ColumnLayout_RoundTripsOrderAndSelectionAndAppendsNewColumnsShown()
    {
        // Each entry is a sign and a property name: '+' shows the column, '-' hides it, and the
        // order of the entries becomes the column order.
        var layout = new ColumnLayout("+TipName;-Sigma;+ProbeName");

        Assert.Equal(["TipName", "Sigma", "ProbeName"], layout.Order.Take(3));
        Assert.DoesNotContain("Sigma", layout.Selected);
        // Properties missing from the saved text come after it, shown; Timestamp is not browsable.
        Assert.Contains("MaxErr", layout.Order.Skip(3));
        Assert.Contains("MaxErr", layout.Selected);
        Assert.DoesNotContain("Timestamp", layout.Order);
        // Parsing the serialized text again must give the same text, so a layout that is saved and
        // loaded again comes back unchanged.
        Assert.Equal(layout.Serialize(), new ColumnLayout(layout.Serialize()).Serialize());
        Assert.StartsWith("+TipName;-Sigma;+ProbeName;+", layout.Serialize());
    }

    [Fact]
    public void ColumnLayout_SkipsUnsignedUnknownAndRepeatedEntries()
    {
        // Of these entries only "-TipName" counts: an entry without a sign, a bare sign, an
        // unknown name and a repeated name are expected to be skipped, so TipName leads the order,
        // stays hidden and appears once.
        var layout = new ColumnLayout("ProbeName;+;+Unknown;-TipName;+TipName", "ProbeName");

        Assert.Equal("TipName", layout.Order[0]);
        Assert.DoesNotContain("TipName", layout.Selected);
        Assert.Single(layout.Order, name => name == "TipName");
        Assert.DoesNotContain("Unknown", layout.Order);
    }

    [Fact]
    public void ColumnLayout_LegacySelectionKeepsPropertyOrderAndSplitsTimestamp()
    {
        // With no layout text, the second argument is read as a plain selection: the order stays
        // the property order, and a selected Timestamp is expected to select QualificationDate and
        // QualificationTime.
        var layout = new ColumnLayout(null, "Sigma;Timestamp;ProbeName");

        Assert.Equal(new ColumnLayout(null).Order, layout.Order);
        Assert.Equal(["QualificationDate", "QualificationTime", "ProbeName", "Sigma"],
            layout.Order.Where(layout.Selected.Contains));
    }

    [Fact]
    public void OptionalResultColumns_AreTheNullableValuesOnly()
    {
        Assert.True(OptionalResultColumns.IsOptionalResult("Form"));
        Assert.True(OptionalResultColumns.IsOptionalResult("UseTraxResultsIfAvailable"));
        Assert.False(OptionalResultColumns.IsOptionalResult("SphereDiameter"));
        Assert.False(OptionalResultColumns.IsOptionalResult("ProbeName"));
        Assert.True(OptionalResultColumns.HasValue(ProbeQualificationDataTests.Result(form: 1m), "Form"));
        Assert.False(OptionalResultColumns.HasValue(ProbeQualificationDataTests.Result(), "Form"));
    }

    [Fact]
    public void NumberFormatting_RoundsMidpointsAwayFromZeroAndClampsThePlaces()
    {
        var culture = CultureInfo.InvariantCulture;
        // Trace: 2.0005 to three places is a midpoint, and rounding away from zero gives 2.001
        // where rounding to even would give 2.000; in the same way -2.5 to zero places gives -3.
        Assert.Equal("2.001", NumberFormatting.Format(2.0005m, 3, culture));
        Assert.Equal("-3", NumberFormatting.Format(-2.5m, 0, culture));
        Assert.Equal("-0.13", NumberFormatting.Format(-0.125, 2, culture));
        // A negative count of places is taken as zero, so 1.5 becomes 2, and a request for 12
        // places is expected to give only ten digits.
        Assert.Equal("2", NumberFormatting.Format(1.5m, -2, culture));
        Assert.Equal("1.0000000000", NumberFormatting.Format(1m, 12, culture));
        Assert.Equal("1,50", NumberFormatting.Format(1.5m, 2, CultureInfo.GetCultureInfo("de-DE")));
    }

    [Theory]
    [InlineData("de", "Einstellungen")]
    [InlineData("en", "Settings")]
    [InlineData("it", "Impostazioni")]
    [InlineData("nl", "Instellingen")]
    [InlineData("fr", "Paramètres")]
    [InlineData("ru", "Настройки")]
    [InlineData("xx", "Einstellungen")]
    public void T_PicksTheTextOfTheLanguage(string code, string expected)
    {
        try
        {
            // "xx" is no known code, so the first, German text is expected; the nl, fr and ru
            // texts are not among the four arguments.
            AppLanguage.Code = code;
            Assert.Equal(expected, AppLanguage.T("Einstellungen", "Settings", "Impostazioni", "Configuración"));
        }
        finally
        {
            AppLanguage.Code = "en";
        }
    }

    [Fact]
    public void T_TranslatesTemplatedMessagesByPattern()
    {
        try
        {
            AppLanguage.Code = "fr";
            // Only the English argument is filled in; the numbers in it are expected to carry over
            // into the French sentence, and one record and several records are expected to give
            // different forms.
            Assert.Equal("Ligne 12 : 5 champs attendus, 4 trouvés.", AppLanguage.T("", "Line 12: expected 5 fields, found 4.", "", ""));
            Assert.Equal("1 enregistrement importé.", AppLanguage.T("", "Imported: 1 record.", "", ""));
            AppLanguage.Code = "pl";
            Assert.Equal("Zaimportowano rekordy: 3.", AppLanguage.T("", "Imported: 3 records.", "", ""));
            // The "\n" breaks in the English text are expected to come out as Environment.NewLine.
            Assert.Equal("Plik już istnieje:" + Environment.NewLine + "a.pdf" + Environment.NewLine + "Nadpisać go?",
                AppLanguage.T("", "The file already exists:\na.pdf\nOverwrite it?", "", ""));
        }
        finally
        {
            AppLanguage.Code = "en";
        }
    }
}
