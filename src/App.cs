/*
 * Sets up the WPF application at start and supplies an about dialog. On startup it loads user
 * settings, sets the UI language from them and parses the command-line arguments, stopping with
 * exit code 1 if they are invalid. Otherwise it sets the element language from the current culture
 * before the base startup runs. Unhandled dispatcher exceptions are shown in a message box and end
 * the app with exit code 1. The about window builds its content in code, listing the version, the
 * runtime and the packages read from the app's .deps.json file.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json;

namespace ProbeQualificationViewer;

sealed class AboutWindow : Window
{
    /// <summary>
    /// Returns the package libraries from the .deps.json file beside the executable, one per line
    /// and sorted case-insensitively, with the slash between name and version turned into a space,
    /// so "Foo/1.2.3" becomes "Foo 1.2.3"; returns "-" when no package entries exist.
    /// </summary>
    static string ReadExternalPackages()
    {
        try
        {
            using JsonDocument document = JsonDocument.Parse(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, Assembly.GetExecutingAssembly().GetName().Name + ".deps.json")));
            // Only entries whose "type" is "package" are kept, so the app's own project entry and
            // entries of any other type are left out.
            return document.RootElement.GetProperty("libraries").EnumerateObject()
                .Where(library => library.Value.TryGetProperty("type", out JsonElement type) && type.GetString() == "package")
                .Select(library => library.Name.Replace('/', ' '))
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .ToArray() is var packages && packages.Length > 0
                    ? string.Join(Environment.NewLine, packages) : "-";
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or
            JsonException or KeyNotFoundException or InvalidOperationException)
        {
            // A missing or unreadable file, invalid JSON, a missing "libraries" property or an
            // element of the wrong JSON kind all yield "-", so the dialog still opens.
            return "-";
        }
    }

    public AboutWindow()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        string title = AppLanguage.T("Tasterkalibrierungsergebnisse", "Probe qualification results", "Risultati di qualificazione del tastatore", "Resultados de calificación del palpador");
        // Uses the informational version first, then falls back to the first three parts of the
        // assembly version, then to an empty string.
        string version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? assembly.GetName().Version?.ToString(3) ?? "";
        string framework = RuntimeInformation.FrameworkDescription + " (WPF)";

        Title = AppLanguage.T("Info über", "About", "Informazioni su", "Acerca de") + " " + title;
        Width = 520;
        // Width stays fixed while height follows the content, so a long package list makes the
        // window taller rather than wider.
        SizeToContent = SizeToContent.Height;
        MinWidth = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;

        StackPanel content = new() { Margin = new Thickness(24) };
        Content = content;
        content.Children.Add(new TextBlock { Text = title, FontSize = 20, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
        content.Children.Add(new TextBlock { Text = AppLanguage.T("Version", "Version", "Versione", "Versión") + " " + version, Margin = new Thickness(0, 0, 0, 12) });
        content.Children.Add(new TextBlock { Text = AppLanguage.T("Anwendung zur Anzeige von Tasterkalibrierungsergebnissen.", "Application for viewing probe qualification results.", "Applicazione per visualizzare i risultati di qualificazione del tastatore.", "Aplicación para ver resultados de calificación del palpador."), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
        content.Children.Add(new TextBlock { Text = AppLanguage.T("Framework:", "Framework:", "Framework:", "Framework:") + " " + framework, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
        content.Children.Add(new TextBlock { Text = AppLanguage.T("Externe Assemblies:", "External assemblies:", "Assembly esterni:", "Ensamblados externos:") + Environment.NewLine + ReadExternalPackages(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 16) });
        content.Children.Add(new TextBlock { Text = AppLanguage.T("Eigentümer: Northwind Instruments Ltd", "Owner: Northwind Instruments Ltd", "Titolare: Northwind Instruments Ltd", "Titular: Northwind Instruments Ltd"), FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 20) });

        // With IsDefault and IsCancel both set, Enter and Esc each activate this button.
        Button close = new() { Content = AppLanguage.T("Schließen", "Close", "Chiudi", "Cerrar"), Width = 88, Padding = new Thickness(8, 4, 8, 4), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, IsCancel = true };
        close.Click += (_, _) => Close();
        content.Children.Add(close);
    }
}

public partial class App : Application
{
    /// <summary>
    /// Assigned only when argument parsing succeeds; it stays unset if startup stops with exit code
    /// 1.
    /// </summary>
    internal StartupOptions StartupOptions { get; private set; }

    /// <summary>Loaded once at start; the main window reads and changes them.</summary>
    internal UserSettings Settings { get; private set; } = new();

    protected override void OnStartup(StartupEventArgs e)
    {
        // Set before any PDF work: PDFsharp's Core build otherwise finds no font under Windows either.
        PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;

        // Loaded before the arguments are parsed, so a bad argument is reported in the user's
        // language.
        Settings = UserSettings.Load(out var settingsError);
        // AppLanguage.T picks its text by this code, so it must be set before any message below is
        // built.
        AppLanguage.Code = Settings.Language;
        // A settings load error is only a warning; startup continues with the settings that Load
        // returned.
        if (settingsError is not null)
            MessageBox.Show(
                AppLanguage.T("Die Benutzereinstellungen konnten nicht geladen werden:", "User settings could not be loaded:", "Impossibile caricare le impostazioni utente:", "No se pudo cargar la configuración de usuario:")
                    + Environment.NewLine + settingsError,
                AppLanguage.T("Benutzereinstellungen", "User settings", "Impostazioni utente", "Configuración de usuario"),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

        try
        {
            // Only the exception types listed in the filter are caught here; any other exception
            // propagates out of OnStartup.
            StartupOptions = StartupOptions.Parse(e.Args);
        }
        catch (Exception exception) when (exception is ArgumentException or NotSupportedException or IOException or System.Security.SecurityException)
        {
            MessageBox.Show(
                exception.Message,
                AppLanguage.T("Ungültige Startargumente", "Invalid startup arguments", "Argomenti di avvio non validi", "Argumentos de inicio no válidos"),
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            // The return that follows skips both the language setup and base.OnStartup.
            Shutdown(1);
            return;
        }

        // WPF elements otherwise format numbers and dates as en-US; this makes bindings and
        // converters use the current culture, and it has to run before any element is created.
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        base.OnStartup(e);
    }

    void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Marked as handled so that WPF's default crash handling does not run; the app shows the
        // message and then ends itself with exit code 1.
        e.Handled = true;
        MessageBox.Show(
            AppLanguage.T(
                "Ein unerwarteter Fehler ist aufgetreten. Die Anwendung wird beendet:",
                "An unexpected error occurred. The application will close:",
                "Si è verificato un errore imprevisto. L'applicazione verrà chiusa:",
                "Se produjo un error inesperado. La aplicación se cerrará:")
                + Environment.NewLine
                + e.Exception.Message,
            AppLanguage.T("Unerwarteter Fehler", "Unexpected error", "Errore imprevisto", "Error inesperado"),
            MessageBoxButton.OK,
            MessageBoxImage.Error);
        Shutdown(1);
    }
}
