/*
 * Saves and reloads UserSettings in a temporary config folder. The first load checks the defaults,
 * the second checks the saved values, and the third checks that corrupt JSON falls back to
 * defaults and reports an error. All three loads use the same file, so each step relies on the one
 * before it.
 */
using System.Globalization;

namespace ProbeQualificationViewer;

public class UserSettingsTests
{
    [Fact]
    public void Settings_AreSavedAndLoadedAgainAndFallBackToDefaults()
    {
        // Under Linux the application-data folder follows XDG_CONFIG_HOME, so the test keeps its
        // file apart from the user's; elsewhere it would overwrite the real settings.
        if (!OperatingSystem.IsLinux())
            return;
        // With an empty extension, TempFile only builds a unique path and creates nothing.
        var folder = TestSetup.TempFile("");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        try
        {
            var settings = UserSettings.Load(out var error);
            Assert.Null(error);
            Assert.Equal(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, settings.Language);
            Assert.Equal((0, 0, 0, 0, 3), (settings.FieldSeparatorIndex, settings.DecimalSeparatorIndex,
                settings.DateFormatIndex, settings.TimeFormatIndex, settings.DecimalPlaces));

            settings.Language = "pl";
            settings.FieldSeparatorIndex = 2;
            settings.DecimalPlaces = 5;
            settings.PdfColumns = "+Form;-Sigma";
            settings.Save();
            var loaded = UserSettings.Load(out error);
            Assert.Null(error);
            // DisplayColumns was never set, so it must come back null.
            Assert.Equal(("pl", 2, 5, "+Form;-Sigma", (string?)null),
                (loaded.Language, loaded.FieldSeparatorIndex, loaded.DecimalPlaces, loaded.PdfColumns, loaded.DisplayColumns));

            File.WriteAllText(Path.Combine(folder, "ProbeQualificationViewer", "settings.json"), "{ broken");
            var broken = UserSettings.Load(out error);
            Assert.NotNull(error);
            Assert.Equal(0, broken.FieldSeparatorIndex);
        }
        finally
        {
            // Cleared in finally so that later tests do not keep reading and writing settings in
            // the temporary folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }
    }
}
