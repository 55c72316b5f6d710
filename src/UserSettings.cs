using System.Globalization;
using System.IO;
using System.Text.Json;

namespace ProbeQualificationViewer;

/// <summary>
/// The user's choices from the settings dialogs and menus, kept as one JSON file under the user's
/// application-data folder and saved after each change.
/// </summary>
internal sealed class UserSettings
{
    /// <summary>The AppLanguage code; its setter falls back to German for codes it does not know.</summary>
    public string Language { get; set; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    // The five values of GeneralSettingsWindow, stored as its selected indexes.
    public int FieldSeparatorIndex { get; set; }
    public int DecimalSeparatorIndex { get; set; }
    public int DateFormatIndex { get; set; }
    public int TimeFormatIndex { get; set; }
    public int DecimalPlaces { get; set; } = NumberFormatting.DefaultDecimalPlaces;

    /// <summary>ColumnLayout.Serialize() text; null gives every column in property order.</summary>
    public string? DisplayColumns { get; set; }
    public string? PdfColumns { get; set; }

    // DoNotVerify keeps the path when the folder does not exist yet (Save creates it) instead of
    // giving an empty one.
    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
        "ProbeQualificationViewer", "settings.json");

    /// <summary>
    /// A missing file gives the defaults without an error; a file that cannot be read or parsed
    /// gives the defaults and the reason in <paramref name="error"/>.
    /// </summary>
    internal static UserSettings Load(out string? error)
    {
        error = null;
        try
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<UserSettings>(File.ReadAllText(FilePath)) ?? new UserSettings()
                : new UserSettings();
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException)
        {
            error = exception.Message;
            return new UserSettings();
        }
    }

    /// <summary>Throws IOException or UnauthorizedAccessException when the file cannot be written.</summary>
    internal void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
    }
}
