/*
 * Loads probe qualification results from delimited text files, filters them by date, and shows
 * them in a table and as trend charts; it can also save them as PDF. Chosen files pass through
 * separator detection in ChooseFiles and are loaded by Import into _results. The grid shows them
 * through a ListCollectionView whose filter reads the range that ApplyFilter stores in _range. The
 * grid's filtered, sorted rows (ShownRows) then feed column visibility, the probe and tip lists,
 * the charts and every PDF export, so ApplyFilter refreshes all of them after a data, range or
 * settings change. Texts come from AppLanguage.T and are set again by ApplyTexts when the language
 * changes. The flags _applyingTexts and _updatingTrend stop selection handlers from reacting to
 * changes the code makes itself, and Window_Loaded runs the same import and export path for
 * command-line options.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using PdfSharp;

namespace ProbeQualificationViewer;

/// <summary>
/// The program's window: chooses and imports result files, filters them by date, shows them in the
/// table and as trend charts, and saves them as PDF; its menus open the settings, column, help and
/// About dialogs.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>The codes AppLanguage.Code accepts, each named in its own language.</summary>
    private static readonly (string Code, string Name)[] Languages =
    [
        ("de", "Deutsch"), ("en", "English"), ("it", "Italiano"), ("es", "Español"),
        ("fr", "Français"), ("pl", "Polski"), ("cs", "Čeština"), ("pt", "Português"),
        ("sv", "Svenska"), ("nl", "Nederlands"), ("tr", "Türkçe"), ("hu", "Magyar"),
        ("zh", "中文"), ("ja", "日本語"), ("ko", "한국어"), ("ru", "Русский")
    ];

    /// <summary>
    /// The order matches the paper size box's items, because WritePdf turns the box's selected
    /// index back into a size by indexing this array. The constructor selects index 0, so A4 is the
    /// start value.
    /// </summary>
    private static readonly PageSize[] PaperSizes = [PageSize.A4, PageSize.A3, PageSize.Letter];

    /// <summary>
    /// The application's shared settings object; every change made here is persisted through
    /// SaveSettings.
    /// </summary>
    private readonly UserSettings _settings = ((App)Application.Current).Settings;
    /// <summary>
    /// One shared converter for every grid column, so all cells follow the same stored formats.
    /// </summary>
    private readonly CellFormatter _cellFormatter;
    /// <summary>
    /// The files last picked, stored even when their detection or import then fails, so the Import
    /// button can retry them with manually set separators.
    /// </summary>
    private string[] _chosenPaths = [];
    /// <summary>
    /// The files whose rows are currently in _results. SavePdf_Click refuses to write a PDF over
    /// any of them.
    /// </summary>
    private string[] _importedPaths = [];
    /// <summary>
    /// Replaced as a whole by Import, and only when every chosen file loaded.
    /// </summary>
    private List<QualificationResult> _results = [];
    /// <summary>
    /// Null until the first successful import; ApplyFilter and ImportStatus use null-conditional
    /// access so they also work before that.
    /// </summary>
    private ListCollectionView? _view;
    /// <summary>
    /// The inclusive date range from DateRange; null means no date limit. The view's filter and
    /// ImportStatus read it.
    /// </summary>
    private (DateTime From, DateTime To)? _range;
    /// <summary>
    /// The X of "Last X weeks"; it starts at 1 and Weeks_TextChanged only replaces it with a whole
    /// number of at least 1.
    /// </summary>
    private int _weeks = 1;
    // The status line is kept as functions, so that ApplyTexts can show it again in a new language.
    private Func<string> _status = () => AppLanguage.T("Noch keine Daten importiert.", "No data imported yet.", "Nessun dato ancora importato.", "Todavía no se han importado datos.");
    /// <summary>
    /// Text appended after _status, used for separator warnings; Import clears it.
    /// </summary>
    private Func<string> _statusNote = () => "";
    /// <summary>
    /// True while ApplyTexts replaces combo box items. Replacing them briefly clears the selection,
    /// and DateRange_SelectionChanged must not filter on that intermediate index of -1.
    /// </summary>
    private bool _applyingTexts;
    /// <summary>
    /// True while RefreshProbes or RefreshTips replace a list. The selection handlers then do
    /// nothing, because those methods call the next refresh step themselves.
    /// </summary>
    private bool _updatingTrend;

    public MainWindow()
    {
        // Creates the named controls used below, so it has to run first.
        InitializeComponent();
        // Needs the window to read the stored formats, and must exist before BuildColumns binds
        // the columns to it.
        _cellFormatter = new CellFormatter(this);
        // One checkable item per language. Its Tag holds the code that Language_Click assigns and
        // that ApplyTexts compares to tick the current language.
        foreach (var (code, name) in Languages)
        {
            var item = new MenuItem { Header = name, IsCheckable = true, Tag = code };
            item.Click += Language_Click;
            languageMenu.Items.Add(item);
        }
        // Shows the start value of _weeks in the weeks box.
        weeksBox.Text = _weeks.ToString(CultureInfo.CurrentCulture);
        // The paper sizes are shown by their enum names and are not translated, so ApplyTexts
        // leaves this box alone.
        paperSizeComboBox.ItemsSource = PaperSizes.Select(size => size.ToString()).ToArray();
        // The columns must exist before ApplyTexts, which sets their captions from SortMemberPath.
        BuildColumns();
        // Fills the other combo boxes' items. Their selections are set only afterwards, because
        // SetItems keeps the index, which is still -1 here.
        ApplyTexts();
        // Each box's index is the value it stands for (PaperSizes, PdfGrouping, PdfFormHighlight).
        paperSizeComboBox.SelectedIndex = 0;
        groupingComboBox.SelectedIndex = 0;
        highlightComboBox.SelectedIndex = 0;
        scopeComboBox.SelectedIndex = 0;
        // Going from -1 to 0 raises DateRange_SelectionChanged with _applyingTexts false. That
        // runs ApplyFilter with no range and disables the weeks box, and with no data yet the view
        // is still null.
        dateRangeComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Index 1 gives a comma and 2 a tab; 0 and any other stored value give a semicolon.
    /// </summary>
    private string FieldSeparator => _settings.FieldSeparatorIndex switch { 1 => ",", 2 => "\t", _ => ";" };

    /// <summary>
    /// Index 1 gives a comma; every other index gives a point.
    /// </summary>
    private string DecimalSeparator => _settings.DecimalSeparatorIndex == 1 ? "," : ".";

    /// <summary>The stored date format; the system format is the culture's short date pattern.</summary>
    private string DateFormat => _settings.DateFormatIndex switch
    {
        1 => "yyyy-MM-dd",
        2 => "dd.MM.yyyy",
        3 => "MM/dd/yyyy",
        _ => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
    };

    /// <summary>The trend charts' date and time format, from the stored date and time formats.</summary>
    private string TrendDateTimeFormat => DateFormat + " " + _settings.TimeFormatIndex switch
    {
        1 => "HH:mm:ss",
        2 => "HH:mm",
        3 => "hh:mm:ss tt",
        4 => "hh:mm tt",
        _ => "HH:mm:ss.FFFFFFF"
    };

    /// <summary>The filtered rows in the grid's sorted order, as the PDF table takes them.</summary>
    private List<QualificationResult> ShownRows => resultsGrid.Items.OfType<QualificationResult>().ToList();

    /// <summary>
    /// Sets every text of the window in the current language; runs at start and after a language
    /// change. Combo boxes keep their selected index.
    /// </summary>
    private void ApplyTexts()
    {
        // Cleared again at the end, after every combo box has got its new items back with the old
        // index.
        _applyingTexts = true;
        Title = AppLanguage.T("Tasterkalibrierungsergebnisse", "Probe qualification results", "Risultati di qualificazione del tastatore", "Resultados de calificación del palpador");
        settingsMenu.Header = AppLanguage.T("Einstellungen", "Settings", "Impostazioni", "Configuración");
        // The settings item reuses the menu's caption.
        generalSettingsItem.Header = settingsMenu.Header;
        columnsItem.Header = AppLanguage.T("Spalten konfigurieren...", "Configure columns...", "Configura colonne...", "Configurar columnas...");
        languageMenu.Header = AppLanguage.T("Sprache", "Language", "Lingua", "Idioma");
        // Ticks only the item whose code equals the current language; all others are unticked.
        foreach (MenuItem item in languageMenu.Items)
            item.IsChecked = (string)item.Tag == AppLanguage.Code;
        helpMenu.Header = AppLanguage.T("Hilfe", "Help", "Aiuto", "Ayuda");
        manualItem.Header = AppLanguage.T("Benutzerhandbuch öffnen...", "Open user manual...", "Apri il manuale utente...", "Abrir el manual de usuario...");
        releaseNotesItem.Header = AppLanguage.T("Versionshinweise öffnen...", "Open release notes...", "Apri le note di rilascio...", "Abrir las notas de la versión...");
        aboutItem.Header = AppLanguage.T("Info über...", "About...", "Informazioni su...", "Acerca de...");
        browseButton.Content = AppLanguage.T("Durchsuchen...", "Browse...", "Sfoglia...", "Examinar...");
        importButton.Content = AppLanguage.T("Importieren", "Import", "Importa", "Importar");
        filterGroup.Header = AppLanguage.T("Filter", "Filter", "Filtro", "Filtro");
        dateRangeLabel.Text = AppLanguage.T("Datumsbereich:", "Date range:", "Intervallo di date:", "Rango de fechas:");
        // The item order must match the indices in DateRange (0 All, 1 Today, 2 current week, 3
        // previous week, 4 last X weeks).
        SetItems(dateRangeComboBox,
            AppLanguage.T("Alle", "All", "Tutti", "Todos"),
            AppLanguage.T("Heute", "Today", "Oggi", "Hoy"),
            AppLanguage.T("Aktuelle Kalenderwoche", "Current calendar week", "Settimana corrente", "Semana actual"),
            AppLanguage.T("Vorherige Kalenderwoche", "Previous calendar week", "Settimana precedente", "Semana anterior"),
            AppLanguage.T("Letzte X Wochen", "Last X weeks", "Ultime X settimane", "Últimas X semanas"));
        weeksLabel.Text = AppLanguage.T("Wochen:", "Weeks:", "Settimane:", "Semanas:");
        paperSizeLabel.Text = AppLanguage.T("PDF-Papierformat:", "PDF paper size:", "Formato carta PDF:", "Tamaño de papel PDF:");
        groupingLabel.Text = AppLanguage.T("PDF-Gruppierung:", "PDF grouping:", "Raggruppamento PDF:", "Agrupación PDF:");
        // The order must match the PdfGrouping values that WritePdf casts from the selected index.
        // The middle item reuses the probe name column's caption.
        SetItems(groupingComboBox,
            AppLanguage.T("Keine", "None", "Nessuno", "Ninguno"),
            ColumnLayout.Caption(nameof(QualificationResult.ProbeName)),
            AppLanguage.T("Datum", "Date", "Data", "Fecha"));
        highlightLabel.Text = AppLanguage.T("PDF-Grenzwerthervorhebung:", "PDF threshold highlighting:", "Evidenziazione soglie PDF:", "Resaltado de umbrales PDF:");
        // The order must match the PdfFormHighlight values that WritePdf casts from the selected
        // index.
        SetItems(highlightComboBox,
            AppLanguage.T("Keine Hervorhebung", "No highlighting", "Nessuna evidenziazione", "Sin resaltado"),
            AppLanguage.T("Rot", "Red", "Rosso", "Rojo"),
            AppLanguage.T("Unterstrichen", "Underlined", "Sottolineato", "Subrayado"));
        scopeLabel.Text = AppLanguage.T("Umfang der Trend-PDF:", "Trend PDF scope:", "Ambito del PDF di trend:", "Alcance del PDF de tendencia:");
        // The order must match the scope numbers of Combinations (0, 1, 2), because SavePdf_Click
        // passes the selected index straight through.
        SetItems(scopeComboBox,
            AppLanguage.T("Aktueller Taster und Tastspitze", "Current probe and tip", "Tastatore e punta correnti", "Palpador y punta actuales"),
            AppLanguage.T("Alle Tastspitzen des aktuellen Tasters", "All tips of current probe", "Tutte le punte del tastatore corrente", "Todas las puntas del palpador actual"),
            AppLanguage.T("Alle Taster und Tastspitzen", "All probes and tips", "Tutti i tastatori e le punte", "Todos los palpadores y puntas"));
        combineCheckBox.Content = AppLanguage.T("Tabelle und Trend in einer PDF kombinieren", "Combine table and trend in one PDF", "Combina tabella e trend in un unico PDF", "Combinar tabla y tendencia en un PDF");
        savePdfButton.Content = AppLanguage.T("Als PDF speichern...", "Save as PDF...", "Salva come PDF...", "Guardar como PDF...");
        tableTab.Header = AppLanguage.T("Tabelle", "Table", "Tabella", "Tabla");
        // SortMemberPath holds the property name set by BuildColumns, so each caption is looked up
        // again in the new language.
        foreach (var column in resultsGrid.Columns)
            column.Header = ColumnLayout.Caption(column.SortMemberPath);
        trendTab.Header = AppLanguage.T("Trend", "Trend", "Trend", "Tendencia");
        probeLabel.Text = AppLanguage.T("Tastername:", "Probe name:", "Nome tastatore:", "Nombre del palpador:");
        tipLabel.Text = AppLanguage.T("Tipname:", "Tip name:", "Nome punta:", "Nombre de la punta:");
        // Rebuilds the trend area so its message is set in the new language and the charts are
        // created again.
        RefreshCharts();
        // The file label and the "more files" text depend on the language.
        UpdateFileBox();
        // The status is stored as functions, so calling them again gives the same status in the
        // new language.
        ShowStatus();
        _applyingTexts = false;
    }

    /// <summary>
    /// Replacing ItemsSource drops the selection, so the index is read before and restored after.
    /// For example, "Today" at index 1 stays selected as index 1 after a switch to English.
    /// </summary>
    private static void SetItems(ComboBox comboBox, params string[] items)
    {
        var index = comboBox.SelectedIndex;
        comboBox.ItemsSource = items;
        comboBox.SelectedIndex = index;
    }

    /// <summary>
    /// The note is appended directly; the notes set in ChooseFiles begin with a space for that
    /// reason.
    /// </summary>
    private void ShowStatus() => statusText.Text = _status() + _statusNote();

    /// <summary>
    /// With one file the full path is shown. With several, the first file's name and the count of
    /// the others are shown, e.g. three files give "a.csv and 2 more files", under the plural
    /// label.
    /// </summary>
    private void UpdateFileBox()
    {
        var count = _chosenPaths.Length;
        fileLabel.Text = count > 1
            ? AppLanguage.T("Dateien:", "Files:", "File:", "Archivos:")
            : AppLanguage.T("Datei:", "File:", "File:", "Archivo:");
        fileBox.Text = count switch
        {
            0 => "",
            1 => _chosenPaths[0],
            _ => Path.GetFileName(_chosenPaths[0]) + AppLanguage.T($" und {count - 1} weitere Dateien", $" and {count - 1} more files", $" e altri {count - 1} file", $" y {count - 1} archivos más")
        };
    }

    /// <summary>
    /// Builds the table's columns from the display layout: the shown names in their order, each
    /// sorted by its value rather than by its text.
    /// </summary>
    private void BuildColumns()
    {
        // Cleared first so a changed layout replaces the old columns instead of adding to them.
        resultsGrid.Columns.Clear();
        // Parses the stored display layout string that Columns_Click writes through Serialize.
        var layout = new ColumnLayout(_settings.DisplayColumns);
        // Order gives the sequence and Selected the shown names, so unselected columns are
        // skipped. Each binding passes the raw property value to the shared converter, so the text
        // follows the current settings at every refresh.
        foreach (var name in layout.Order.Where(layout.Selected.Contains))
            resultsGrid.Columns.Add(new DataGridTextColumn
            {
                Header = ColumnLayout.Caption(name),
                SortMemberPath = name,
                Binding = new Binding(name) { Converter = _cellFormatter }
            });
        // New columns start visible, so empty optional columns have to be hidden again.
        UpdateColumnVisibility();
    }

    /// <summary>An optional result column stays hidden while no shown row has a value for it.</summary>
    private void UpdateColumnVisibility()
    {
        // Reads the shown rows once, rather than once per column.
        var rows = ShownRows;
        // Non-optional columns stay visible. An optional one is collapsed when no filtered row has
        // a value for it, so before any import every optional column is hidden.
        foreach (var column in resultsGrid.Columns)
            column.Visibility = OptionalResultColumns.IsOptionalResult(column.SortMemberPath)
                && !rows.Any(row => OptionalResultColumns.HasValue(row, column.SortMemberPath))
                    ? Visibility.Collapsed
                    : Visibility.Visible;
    }

    /// <summary>
    /// The dialog allows several files, which ChooseFiles checks for matching separators and Import
    /// merges.
    /// </summary>
    private void Browse_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Multiselect = true,
            Title = AppLanguage.T("Ergebnisdatei auswählen", "Select result file", "Seleziona il file dei risultati", "Seleccionar archivo de resultados"),
            Filter = AppLanguage.T(
                "Ergebnisdateien (*.csv;*.txt)|*.csv;*.txt|CSV-Dateien (*.csv)|*.csv|Textdateien (*.txt)|*.txt|Alle Dateien (*.*)|*.*",
                "Result files (*.csv;*.txt)|*.csv;*.txt|CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*",
                "File dei risultati (*.csv;*.txt)|*.csv;*.txt|File CSV (*.csv)|*.csv|File di testo (*.txt)|*.txt|Tutti i file (*.*)|*.*",
                "Archivos de resultados (*.csv;*.txt)|*.csv;*.txt|Archivos CSV (*.csv)|*.csv|Archivos de texto (*.txt)|*.txt|Todos los archivos (*.*)|*.*")
        };
        // Only an explicit confirmation (true) chooses files; cancelling keeps the previous
        // choice.
        if (dialog.ShowDialog(this) == true)
            ChooseFiles(dialog.FileNames);
    }

    /// <summary>
    /// Takes the chosen files, detects their separators and, when they agree, stores them and
    /// imports the files. Returns whether the files were imported.
    /// </summary>
    private bool ChooseFiles(string[] paths)
    {
        // Stored before detection, so a failed detection still leaves these files ready for a
        // manual Import with the separators set in the settings.
        _chosenPaths = paths;
        importButton.IsEnabled = true;
        UpdateFileBox();
        // The count is captured in the closure, so a later language change shows the same number.
        _status = () => AppLanguage.T($"{paths.Length} Dateien ausgewählt", $"{paths.Length} files selected", $"{paths.Length} file selezionati", $"{paths.Length} archivos seleccionados");
        _statusNote = () => "";
        ShowStatus();

        // One detected pair per file, in file order; null means that separator could not be
        // decided.
        var detected = new List<(string? FieldSeparator, string? DecimalSeparator)>();
        foreach (var path in paths)
        {
            try
            {
                detected.Add(QualificationResultCollection.DetectSeparators(path));
            }
            catch (Exception exception) when (IsImportError(exception))
            {
                // Stops at the first unreadable file; no setting and no loaded data is changed.
                ShowImportError(path, exception);
                return false;
            }
        }

        var title = AppLanguage.T("Trennzeichenerkennung fehlgeschlagen", "Separator detection failed", "Rilevamento dei separatori non riuscito", "Error en la detección de separadores");
        // A single file without a detected field separator stops the automatic import of all of
        // them.
        if (detected.Any(separators => separators.FieldSeparator is null))
        {
            MessageBox.Show(this, AppLanguage.T(
                    "Die Trennzeichen der Dateien konnten nicht einheitlich erkannt werden. Bitte prüfen und manuell importieren.",
                    "The files' separators could not be detected consistently. Please check them and import manually.",
                    "Non è stato possibile rilevare in modo coerente i separatori dei file. Verificarli e importare manualmente.",
                    "No se pudieron detectar de forma coherente los separadores de los archivos. Revíselos e importe manualmente."),
                title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        // Files whose numbers are all whole decide no decimal separator and fit either one.
        var decimalSeparators = detected.Select(separators => separators.DecimalSeparator).OfType<string>().Distinct().ToArray();
        // Field separators must all be equal, but only decided decimal separators are compared.
        // For example, (";", ",") with (";", null) passes with ","; (";", ",") with (";", ".") is
        // refused.
        if (detected.Select(separators => separators.FieldSeparator).Distinct().Count() > 1 || decimalSeparators.Length > 1)
        {
            MessageBox.Show(this, AppLanguage.T(
                    "Die ausgewählten Dateien verwenden unterschiedliche Trennzeichen. Nur Dateien mit gleichen Trennzeichen können zusammen importiert werden.",
                    "The selected files use different separators. Only files with matching separators can be imported together.",
                    "I file selezionati usano separatori diversi. Solo i file con gli stessi separatori possono essere importati insieme.",
                    "Los archivos seleccionados usan separadores diferentes. Solo se pueden importar juntos archivos con los mismos separadores."),
                title, MessageBoxButton.OK, MessageBoxImage.Warning);
            // The note stays in the status line, and survives a language change, while the files
            // remain chosen.
            _statusNote = () => AppLanguage.T(
                " Die ausgewählten Dateien verwenden unterschiedliche Trennzeichen. Nur Dateien mit gleichen Trennzeichen können zusammen importiert werden.",
                " The selected files use different separators. Only files with matching separators can be imported together.",
                " I file selezionati usano separatori diversi. Solo i file con gli stessi separatori possono essere importati insieme.",
                " Los archivos seleccionados usan separadores diferentes. Solo se pueden importar juntos archivos con los mismos separadores.");
            ShowStatus();
            return false;
        }

        // Maps back to the same index scheme that FieldSeparator reads: a comma gives 1, a tab 2,
        // anything else 0.
        _settings.FieldSeparatorIndex = detected[0].FieldSeparator switch { "," => 1, "\t" => 2, _ => 0 };
        // The decimal setting is only replaced when the files decided one; otherwise the stored
        // one is kept and used.
        if (decimalSeparators.Length == 1)
            _settings.DecimalSeparatorIndex = decimalSeparators[0] == "," ? 1 : 0;
        // Persists the detected values; Import then reads them through FieldSeparator and
        // DecimalSeparator.
        SaveSettings();
        // Import has already reported its own failure.
        if (!Import())
            return false;
        // No file decided the decimal separator, so the stored one was a guess. The note is set
        // after Import because Import clears _statusNote.
        if (decimalSeparators.Length == 0)
        {
            _statusNote = () => AppLanguage.T(
                " Die Trennzeichen konnten nicht sicher bestimmt werden. Bitte die Auswahl prüfen.",
                " Separators could not be determined with certainty. Check the selection.",
                " Non è stato possibile determinare con certezza i separatori. Verificare la selezione.",
                " No se pudieron determinar los separadores con certeza. Compruebe la selección.");
            ShowStatus();
        }
        return true;
    }

    /// <summary>
    /// Reimports the chosen files with the separators currently stored; a failure has already been
    /// shown, so the result is ignored.
    /// </summary>
    private void Import_Click(object sender, RoutedEventArgs e) => Import();

    /// <summary>
    /// Loads every chosen file with the stored separators. When one fails nothing changes, and the
    /// failure is reported.
    /// </summary>
    private bool Import()
    {
        // Collects into a new list, so a failure halfway leaves the previously loaded rows and
        // view untouched.
        var results = new List<QualificationResult>();
        foreach (var path in _chosenPaths)
        {
            try
            {
                // Rows of all files are appended in file order into one data set.
                results.AddRange(QualificationResultCollection.LoadFromFile(path, FieldSeparator, DecimalSeparator));
            }
            catch (Exception exception) when (IsImportError(exception))
            {
                ShowImportError(path, exception);
                return false;
            }
        }

        // From here on the new data is committed: rows, their source paths and a fresh view.
        _results = results;
        _importedPaths = _chosenPaths;
        // The filter reads _range on each refresh, so ApplyFilter only has to update _range and
        // refresh.
        _view = new ListCollectionView(_results) { Filter = item => IsInRange((QualificationResult)item) };
        resultsGrid.ItemsSource = _view;
        // A method group, so the counts and range are computed anew at each ShowStatus.
        _status = ImportStatus;
        _statusNote = () => "";
        // Computes the range and refreshes the view, column visibility, status and probe list for
        // the new rows.
        ApplyFilter();
        return true;
    }

    /// <summary>
    /// Only these exception types are reported as a failed import; any other type is not caught
    /// here. MalformedLineException comes from the Microsoft.VisualBasic.FileIO parser.
    /// </summary>
    private static bool IsImportError(Exception exception) =>
        exception is FormatException or IOException or ArgumentException or UnauthorizedAccessException or MalformedLineException;

    private void ShowImportError(string path, Exception exception)
    {
        // Only the file name is shown, with the exception's message.
        var name = Path.GetFileName(path);
        MessageBox.Show(this,
            AppLanguage.T("Die Datei konnte nicht importiert werden:", "The file could not be imported:", "Impossibile importare il file:", "No se pudo importar el archivo:")
                + Environment.NewLine
                + AppLanguage.T($"Datei '{name}': {exception.Message}", $"File '{name}': {exception.Message}", $"File '{name}': {exception.Message}", $"Archivo '{name}': {exception.Message}"),
            AppLanguage.T("Import fehlgeschlagen", "Import failed", "Importazione non riuscita", "Error de importación"),
            MessageBoxButton.OK, MessageBoxImage.Error);
    }

    private string ImportStatus()
    {
        var count = _results.Count;
        // Only the English text changes the noun for a count of 1.
        var text = AppLanguage.T($"Importiert: {count} Datensätze.", $"Imported: {count} record{(count == 1 ? "" : "s")}.", $"Importati: {count} record.", $"Importados: {count} registros.");
        var files = _importedPaths.Length;
        // For example, 12 records from 2 files with "Today" showing 3 give "Imported: 12 records.
        // Combined from 2 files. In date range (…): 3."
        if (files > 1)
            text += AppLanguage.T($" Aus {files} Dateien zusammengeführt.", $" Combined from {files} files.", $" Uniti da {files} file.", $" Combinados de {files} archivos.");
        if (_range is { } range)
        {
            var dates = range.From.ToString(DateFormat, CultureInfo.CurrentCulture) + " – " + range.To.ToString(DateFormat, CultureInfo.CurrentCulture);
            // The view's Count is the number of rows that passed the filter; it is 0 before the
            // first import.
            var shown = _view?.Count ?? 0;
            text += AppLanguage.T($" Im Datumsbereich ({dates}): {shown}.", $" In date range ({dates}): {shown}.", $" Nell'intervallo di date ({dates}): {shown}.", $" En el rango de fechas ({dates}): {shown}.");
        }
        return text;
    }

    /// <summary>
    /// The chosen date range on the qualification date; null for "All". Calendar weeks run Monday
    /// to Sunday, and "Last X weeks" is today and the 7·X−1 days before it.
    /// </summary>
    private (DateTime From, DateTime To)? DateRange()
    {
        // Today at midnight, so every bound below is a date at midnight.
        var today = DateTime.Today;
        // DayOfWeek runs from Sunday = 0 to Saturday = 6, so (d + 6) % 7 counts the days since
        // Monday. A Wednesday (3) gives 2 and goes back two days; a Sunday (0) gives 6.
        var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        // For example, with _weeks = 2, index 4 gives today − 13 to today, which is 14 days. Index
        // 0 or -1 gives null, which means no limit.
        return dateRangeComboBox.SelectedIndex switch
        {
            1 => (today, today),
            2 => (monday, monday.AddDays(6)),
            3 => (monday.AddDays(-7), monday.AddDays(-1)),
            4 => (today.AddDays(1 - 7 * _weeks), today),
            _ => null
        };
    }

    /// <summary>
    /// Both bounds are inclusive; with no range every row passes.
    /// </summary>
    private bool IsInRange(QualificationResult result) =>
        _range is not { } range || (result.QualificationDate >= range.From && result.QualificationDate <= range.To);

    /// <summary>Shows the rows of the chosen date range and everything that depends on them.</summary>
    private void ApplyFilter()
    {
        // The range must be set before the refresh, because the filter reads it. The steps after
        // the refresh read the filtered rows or their count.
        _range = DateRange();
        _view?.Refresh();
        UpdateColumnVisibility();
        ShowStatus();
        RefreshProbes();
    }

    private void DateRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignores the temporary selection changes that SetItems makes during ApplyTexts.
        if (_applyingTexts)
            return;
        // The weeks box is only usable for "Last X weeks".
        weeksBox.IsEnabled = dateRangeComboBox.SelectedIndex == 4;
        ApplyFilter();
    }

    private void Weeks_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Only a whole number of at least 1 is taken; any other entry is reset when the box loses
        // the focus.
        if (int.TryParse(weeksBox.Text, NumberStyles.None, CultureInfo.CurrentCulture, out var weeks) && weeks >= 1 && weeks != _weeks)
        {
            // NumberStyles.None takes digits only, so "-1", " 2" or "1.000" are refused. A value
            // equal to _weeks does nothing, which also stops the reset in Weeks_LostKeyboardFocus
            // from filtering again.
            _weeks = weeks;
            ApplyFilter();
        }
    }

    /// <summary>
    /// Shows the last accepted value again, so an entry such as "0" leaves both the filter and the
    /// box at the previous number.
    /// </summary>
    private void Weeks_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) =>
        weeksBox.Text = _weeks.ToString(CultureInfo.CurrentCulture);

    private void GeneralSettings_Click(object sender, RoutedEventArgs e)
    {
        // The dialog starts from the stored values.
        var dialog = new GeneralSettingsWindow(_settings.FieldSeparatorIndex, _settings.DecimalSeparatorIndex,
            _settings.DateFormatIndex, _settings.TimeFormatIndex, _settings.DecimalPlaces) { Owner = this };
        // Cancelling leaves every setting unchanged.
        if (dialog.ShowDialog() != true)
            return;
        // -1 means the box had no selection, which keeps the stored value.
        if (dialog.FieldIndex != -1) _settings.FieldSeparatorIndex = dialog.FieldIndex;
        if (dialog.DecimalIndex != -1) _settings.DecimalSeparatorIndex = dialog.DecimalIndex;
        if (dialog.DateIndex != -1) _settings.DateFormatIndex = dialog.DateIndex;
        if (dialog.TimeIndex != -1) _settings.TimeFormatIndex = dialog.TimeIndex;
        if (dialog.DecimalPlaces != -1) _settings.DecimalPlaces = dialog.DecimalPlaces;
        // New separator choices only take effect at the next Import; the loaded rows are not read
        // again.
        SaveSettings();
        // Refreshing the view formats every cell again.
        ApplyFilter();
    }

    private void Columns_Click(object sender, RoutedEventArgs e)
    {
        // Both layouts are parsed from their stored strings; the table and the PDF have
        // independent column choices.
        var dialog = new ColumnSettingsWindow(new ColumnLayout(_settings.DisplayColumns), new ColumnLayout(_settings.PdfColumns)) { Owner = this };
        if (dialog.ShowDialog() != true)
            return;
        // Stored as strings that the ColumnLayout constructor reads back.
        _settings.DisplayColumns = dialog.DisplayLayout.Serialize();
        _settings.PdfColumns = dialog.PdfLayout.Serialize();
        SaveSettings();
        // Only the grid is rebuilt; the PDF layout is read again at each export by PdfColumns.
        BuildColumns();
    }

    private void Language_Click(object sender, RoutedEventArgs e)
    {
        // The item's Tag holds the language code set in the constructor.
        AppLanguage.Code = (string)((MenuItem)sender).Tag;
        // Kept in the settings so the choice is persisted.
        _settings.Language = AppLanguage.Code;
        SaveSettings();
        ApplyTexts();
    }

    private void SaveSettings()
    {
        try
        {
            // Only I/O and access errors are caught and shown as a warning; the changed values
            // stay in effect for this session.
            _settings.Save();
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            MessageBox.Show(this,
                AppLanguage.T("Die Benutzereinstellungen konnten nicht gespeichert werden:", "User settings could not be saved:", "Impossibile salvare le impostazioni utente:", "No se pudo guardar la configuración de usuario:")
                    + Environment.NewLine + exception.Message,
                AppLanguage.T("Benutzereinstellungen", "User settings", "Impostazioni utente", "Configuración de usuario"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// The document is looked up next to the program by OpenHelp.
    /// </summary>
    private void Manual_Click(object sender, RoutedEventArgs e) => OpenHelp("README.md");

    private void ReleaseNotes_Click(object sender, RoutedEventArgs e) => OpenHelp("RELEASE_NOTES.md");

    /// <summary>Opens a document that the build copies next to the program with the shell's default application.</summary>
    private void OpenHelp(string fileName)
    {
        var title = AppLanguage.T("Hilfe konnte nicht geöffnet werden", "Could not open help", "Impossibile aprire la guida", "No se pudo abrir la ayuda");
        // AppContext.BaseDirectory is the program's own folder, independent of the working
        // directory.
        var path = Path.Combine(AppContext.BaseDirectory, fileName);
        // A missing file gets its own message instead of the shell's error.
        if (!File.Exists(path))
        {
            MessageBox.Show(this, AppLanguage.T("Das Hilfedokument wurde nicht gefunden.", "The help document was not found.", "Il documento della guida non è stato trovato.", "No se encontró el documento de ayuda."),
                title, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        try
        {
            // UseShellExecute lets the shell open the file with the application registered for its
            // extension, instead of starting it as a program.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
        {
            MessageBox.Show(this,
                AppLanguage.T(
                    "Das Hilfedokument konnte nicht geöffnet werden. Prüfen Sie, ob eine Standardanwendung für .md-Dateien eingerichtet ist:",
                    "The help document could not be opened. Check that a default application for .md files is configured:",
                    "Impossibile aprire il documento della guida. Verificare che sia configurata un'applicazione predefinita per i file .md:",
                    "No se pudo abrir el documento de ayuda. Compruebe que haya una aplicación predeterminada para los archivos .md:")
                    + Environment.NewLine + exception.Message,
                title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Shown modally, owned by this window.
    /// </summary>
    private void About_Click(object sender, RoutedEventArgs e) => new AboutWindow { Owner = this }.ShowDialog();

    /// <summary>
    /// Imports the files named on the command line as "Browse..." does, then writes each PDF that
    /// the start-up options ask for. With --exit-after-export the program then ends: exit code 0
    /// when every PDF was written, 1 when an import or an export failed.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // The command-line options parsed by the application.
        var options = ((App)Application.Current).StartupOptions;
        // Without input paths the window just opens; the export and exit options are only acted on
        // after an import attempt.
        if (options.InputPaths.Length == 0)
            return;
        // Same detection and import as after "Browse..."; a failure has already been shown in a
        // message.
        var succeeded = ChooseFiles(options.InputPaths);
        // Exports run only after a successful import, in the order table, trend, combined. The &=
        // evaluates each export even after an earlier one failed.
        if (succeeded)
            foreach (var (path, table, trend) in new[]
                     {
                         (options.TablePdfPath, true, false),
                         (options.TrendPdfPath, false, true),
                         (options.CombinedPdfPath, true, true)
                     })
                if (path is not null)
                    succeeded &= ExportAtStartup(path, table, trend);
        // Exit code 0 only when the import and every requested export succeeded.
        if (options.ExitAfterExport)
            Application.Current.Shutdown(succeeded ? 0 : 1);
    }

    /// <summary>
    /// Writes one start-up PDF with the code of "Save as PDF...", without dialogs or questions: the
    /// table, the trend pages of every probe and tip, or both. An existing file is not replaced.
    /// Returns whether the file was written; a failure has been reported.
    /// </summary>
    private bool ExportAtStartup(string path, bool table, bool trend)
    {
        try
        {
            // An existing file is refused with an IOException, so it is reported by the catch
            // below like any other export failure.
            if (File.Exists(path))
                throw new IOException(AppLanguage.T("Datei existiert bereits: ", "File already exists: ", "Il file esiste già: ", "El archivo ya existe: ") + path);
            // The grid's filtered rows, with the date range box at whatever index it has at this
            // point.
            var rows = ShownRows;
            var columns = PdfColumns();
            // A refusal reason is turned into an exception so the same catch reports it.
            if (table && TableRefusal(rows, columns) is { } refusal)
                throw new InvalidOperationException(refusal);
            // Stays null for a table-only export, which tells WritePdf to write no trend pages.
            List<(string Probe, string Tip, List<QualificationResult> Rows)>? combinations = null;
            if (trend)
            {
                (combinations, var skipped) = SplitExportable(Combinations(2));
                // Scope 2 takes every probe-tip combination of the filtered rows, whatever is
                // selected in the trend tab.
                if (combinations.Count == 0)
                    throw new InvalidOperationException(AppLanguage.T(
                        "Es kann kein Trend exportiert werden; mindestens zwei Datensätze und ein Diagrammwert sind erforderlich.",
                        "No trend can be exported; at least two records and one chart value are required.",
                        "Nessun trend esportabile; sono necessari almeno due record e un valore del grafico.",
                        "No se puede exportar ninguna tendencia; se necesitan al menos dos registros y un valor de gráfico."));
                // Skipped combinations only produce a warning; the export goes on with the
                // remaining ones, without the question SavePdf_Click asks.
                if (skipped.Count > 0)
                    ShowPdfMessage(AppLanguage.T(
                            "Nicht exportierte Taster-Tastspitzen-Kombinationen (weniger als zwei Datensätze oder keine Diagrammwerte):",
                            "Probe-tip combinations not exported (fewer than two records or no chart values):",
                            "Combinazioni tastatore-punta non esportate (meno di due record o nessun valore del grafico):",
                            "Combinaciones palpador-punta no exportadas (menos de dos registros o ningún valor de gráfico):")
                        + Environment.NewLine + ListCombinations(skipped));
            }
            // overwrite false, since existence was checked above; rows are null for a trend-only
            // export.
            WritePdf(path, table ? rows : null, columns, combinations, overwrite: false);
            return true;
        }
        catch (Exception exception) when (IsPdfError(exception))
        {
            // Every failure counted by IsPdfError ends here, including a refusal or an existing
            // file.
            MessageBox.Show(this,
                AppLanguage.T("PDF-Export beim Start fehlgeschlagen:", "Startup PDF export failed:", "Esportazione PDF all'avvio non riuscita:", "Error en la exportación PDF al iniciar:") + Environment.NewLine + exception.Message,
                AppLanguage.T("PDF-Export fehlgeschlagen", "PDF export failed", "Esportazione PDF non riuscita", "Error en la exportación PDF"),
                MessageBoxButton.OK, MessageBoxImage.Error);
            // Window_Loaded folds this into the exit code.
            return false;
        }
    }

    /// <summary>Lists the filtered rows' probes, keeping the chosen one while it is still there.</summary>
    private void RefreshProbes()
    {
        // Stops Probe_SelectionChanged from reacting while the list is replaced.
        _updatingTrend = true;
        // Remembers the chosen name before the list is replaced.
        var probe = probeComboBox.SelectedItem;
        // Each probe name once, sorted by the current culture.
        probeComboBox.ItemsSource = ShownRows.Select(row => row.ProbeName).Distinct().Order(StringComparer.CurrentCulture).ToArray();
        // Strings compare by value, so the same name is found again in the new list; a name no
        // longer present leaves no selection.
        probeComboBox.SelectedItem = probe;
        _updatingTrend = false;
        // Called directly because the suppressed handler would not have done it.
        RefreshTips();
    }

    /// <summary>Lists the chosen probe's tips, keeping the chosen one while it is still there.</summary>
    private void RefreshTips()
    {
        // Stops Tip_SelectionChanged from reacting while the list is replaced.
        _updatingTrend = true;
        var tip = tipComboBox.SelectedItem;
        // Only the tips of the chosen probe's filtered rows, each once, sorted by the current
        // culture.
        tipComboBox.ItemsSource = ShownRows.Where(row => row.ProbeName == (string?)probeComboBox.SelectedItem)
            .Select(row => row.TipName).Distinct().Order(StringComparer.CurrentCulture).ToArray();
        // Keeps the chosen tip while it is still listed.
        tipComboBox.SelectedItem = tip;
        _updatingTrend = false;
        // The charts follow the possibly changed probe and tip.
        RefreshCharts();
    }

    private void Probe_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A user selection of a probe refreshes its tips, which in turn refreshes the charts.
        if (!_updatingTrend)
            RefreshTips();
    }

    private void Tip_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A user selection of a tip rebuilds the charts.
        if (!_updatingTrend)
            RefreshCharts();
    }

    /// <summary>Shows the charts of the chosen probe and tip, or why there are none.</summary>
    private void RefreshCharts()
    {
        // Old charts are removed first, so every early return leaves the panel empty apart from
        // the message.
        chartPanel.Children.Clear();
        // Both a probe and a tip must be chosen.
        if (probeComboBox.SelectedItem is not string || tipComboBox.SelectedItem is not string)
        {
            trendMessage.Text = AppLanguage.T("Taster und Tastspitze auswählen, um ihren Trend anzuzeigen.", "Select a probe and tip to display their trend.", "Selezionare un tastatore e una punta per visualizzarne il trend.", "Seleccione un palpador y una punta para ver su tendencia.");
            return;
        }
        // Scope 0 gives at most one group. For an empty list, SingleOrDefault returns the default
        // tuple, whose Rows is null, hence the fallback to an empty list.
        var rows = Combinations(0).SingleOrDefault().Rows ?? [];
        // With one or no row there is no trend to draw.
        if (rows.Count < 2)
        {
            trendMessage.Text = AppLanguage.T("Für einen Trend sind mindestens zwei Datensätze erforderlich.", "At least two records are required for a trend.", "Per un trend sono necessari almeno due record.", "Se necesitan al menos dos registros para una tendencia.");
            return;
        }
        trendMessage.Text = "";
        // Builds the series from the rows, then up to three charts with the stored date, time and
        // decimal formats.
        var (offset, form, scanning) = TrendPdfChartRenderer.CreateSeries(rows).CreateCharts(TrendDateTimeFormat, _settings.DecimalPlaces);
        // OfType drops the charts that CreateCharts returned as null.
        foreach (var chart in new[] { offset, form, scanning }.OfType<TrendChart>())
        {
            // A minimum height and a bottom gap give each stacked chart room in the panel.
            chart.MinHeight = 260;
            chart.Margin = new Thickness(0, 0, 0, 12);
            chartPanel.Children.Add(chart);
        }
    }

    /// <summary>
    /// The probe-tip combinations of the filtered rows that a trend scope takes (0: the chosen
    /// probe and tip, 1: every tip of the chosen probe, 2: all), sorted, each with its rows.
    /// </summary>
    private List<(string Probe, string Tip, List<QualificationResult> Rows)> Combinations(int scope)
    {
        // Null when nothing is chosen.
        var probe = probeComboBox.SelectedItem as string;
        var tip = tipComboBox.SelectedItem as string;
        // Rows are grouped by probe and tip and sorted by probe, then tip, in the current culture.
        // Any scope other than 0 or 1, such as -1 from an unselected box, takes all rows.
        return ShownRows
            .Where(row => scope switch { 0 => row.ProbeName == probe && row.TipName == tip, 1 => row.ProbeName == probe, _ => true })
            .GroupBy(row => (row.ProbeName, row.TipName))
            .OrderBy(group => group.Key.ProbeName, StringComparer.CurrentCulture)
            .ThenBy(group => group.Key.TipName, StringComparer.CurrentCulture)
            .Select(group => (group.Key.ProbeName, group.Key.TipName, group.ToList()))
            .ToList();
    }

    /// <summary>Splits combinations into those that can be exported as trend pages and the others.</summary>
    private static (List<(string Probe, string Tip, List<QualificationResult> Rows)> Exportable, List<(string Probe, string Tip, List<QualificationResult> Rows)> Skipped)
        SplitExportable(List<(string Probe, string Tip, List<QualificationResult> Rows)> combinations)
    {
        // A lookup returns an empty sequence for a missing key, so both lists exist even when
        // every combination lands on one side; the input order is kept.
        var canExport = combinations.ToLookup(combination => TrendPdfChartRenderer.CanExport(combination.Rows));
        return (canExport[true].ToList(), canExport[false].ToList());
    }

    /// <summary>
    /// One "probe / tip" line per combination, for the messages.
    /// </summary>
    private static string ListCombinations(IEnumerable<(string Probe, string Tip, List<QualificationResult> Rows)> combinations) =>
        string.Join(Environment.NewLine, combinations.Select(combination => combination.Probe + " / " + combination.Tip));

    /// <summary>The PDF layout's shown columns in their order.</summary>
    private string[] PdfColumns()
    {
        // Same selection rule as BuildColumns, but from the PDF layout. Columns without data are
        // not removed here; TableRefusal checks that at least one is populated.
        var layout = new ColumnLayout(_settings.PdfColumns);
        return layout.Order.Where(layout.Selected.Contains).ToArray();
    }

    /// <summary>Why the rows cannot be saved as a PDF table, or null when they can.</summary>
    private static string? TableRefusal(IReadOnlyList<QualificationResult> rows, string[] columns) =>
        rows.Count == 0
            ? AppLanguage.T("Für den Tabellenexport sind keine Datensätze vorhanden.", "No records are available for table export.", "Nessun record disponibile per l'esportazione della tabella.", "No hay registros disponibles para exportar la tabla.")
            : columns.Length == 0
                ? AppLanguage.T("Für die PDF muss mindestens eine Spalte ausgewählt sein.", "At least one column must be selected for the PDF.", "Selezionare almeno una colonna per il PDF.", "Debe seleccionarse al menos una columna para el PDF.")
                : QualificationPdfExporter.GetPopulatedColumnNames(rows, columns).Count == 0
                    ? AppLanguage.T("Mindestens eine ausgewählte PDF-Spalte muss Daten enthalten.", "At least one selected PDF column must contain data.", "Almeno una colonna PDF selezionata deve contenere dati.", "Al menos una columna PDF seleccionada debe contener datos.")
                    : null;

    private string PdfTitle()
    {
        // The creation time is read once, so the date and time in the title come from the same
        // moment.
        var now = DateTime.Now;
        return AppLanguage.T("Tasterkalibrierungsergebnisse", "Probe qualification results", "Risultati di qualificazione del tastatore", "Resultados de calificación del palpador")
            + " – " + AppLanguage.T("Erstellt", "Created", "Creato", "Creado")
            + " " + now.ToString(DateFormat, CultureInfo.CurrentCulture)
            + " " + QualificationPdfExporter.FormatTime(now.TimeOfDay, _settings.TimeFormatIndex);
    }

    /// <summary>
    /// Writes the table of <paramref name="rows"/>, the trend pages of
    /// <paramref name="combinations"/>, or both into one PDF, with the stored formats and the
    /// window's PDF options.
    /// </summary>
    private void WritePdf(string path, IReadOnlyList<QualificationResult>? rows, string[] columns,
        IEnumerable<(string Probe, string Tip, List<QualificationResult> Rows)>? combinations, bool overwrite)
    {
        // One title, computed once for the whole document.
        var title = PdfTitle();
        // The index is valid because the constructor selects index 0 and SetItems keeps it.
        var paperSize = PaperSizes[paperSizeComboBox.SelectedIndex];
        // Both casts rely on the item order set in ApplyTexts.
        var grouping = (PdfGrouping)groupingComboBox.SelectedIndex;
        var highlight = (PdfFormHighlight)highlightComboBox.SelectedIndex;
        // Select is deferred, so each trend page is rendered only when the exporter enumerates
        // pages.
        var pages = combinations?.Select(combination => TrendPdfChartRenderer.Render(
            combination.Probe, combination.Tip, combination.Rows, TrendDateTimeFormat, _settings.DecimalPlaces));
        // Null rows mean trend only, with pages supplied by both callers; null pages mean table
        // only; otherwise both go into one file.
        if (rows is null)
            QualificationPdfExporter.SaveTrend(path, title, paperSize, pages!, overwrite);
        else if (pages is null)
            QualificationPdfExporter.Save(path, title, paperSize, rows, columns, grouping, highlight, DateFormat,
                _settings.TimeFormatIndex, groupByAlgorithm: true, overwrite, _settings.DecimalPlaces);
        else
            QualificationPdfExporter.SaveCombined(path, title, paperSize, rows, columns, grouping, highlight, DateFormat,
                _settings.TimeFormatIndex, groupByAlgorithm: true, pages, overwrite, _settings.DecimalPlaces);
    }

    /// <summary>
    /// Only these types count as an export failure that is shown in a message.
    /// </summary>
    private static bool IsPdfError(Exception exception) =>
        exception is IOException or UnauthorizedAccessException or InvalidOperationException or ArgumentException or NotSupportedException;

    /// <summary>
    /// Shared title of the PDF messages and questions.
    /// </summary>
    private static string PdfExportTitle => AppLanguage.T("PDF-Export", "PDF export", "Esportazione PDF", "Exportación PDF");

    /// <summary>
    /// A modal warning with the PDF export title.
    /// </summary>
    private void ShowPdfMessage(string message) =>
        MessageBox.Show(this, message, PdfExportTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

    /// <summary>
    /// Saves the table, the trend pages of the chosen scope, or both (check box) as PDF: the open
    /// tab decides between table and trend.
    /// </summary>
    private void SavePdf_Click(object sender, RoutedEventArgs e)
    {
        // When the check box is ticked, both parts are exported whichever tab is open.
        var combine = combineCheckBox.IsChecked == true;
        // Table rows only when combining or when the table tab is open.
        var rows = combine || tabs.SelectedItem == tableTab ? ShownRows : null;
        // The trend scope comes straight from the scope box's index, which matches the numbers of
        // Combinations.
        var combinations = combine || tabs.SelectedItem == trendTab ? Combinations(scopeComboBox.SelectedIndex) : null;
        var columns = PdfColumns();
        // Checked before the file dialog, so no path is asked for an export that cannot be
        // written.
        if (rows is not null && TableRefusal(rows, columns) is { } refusal)
        {
            ShowPdfMessage(refusal);
            return;
        }
        if (combinations is not null)
        {
            (combinations, var skipped) = SplitExportable(combinations);
            // Every combination was skipped, so there is nothing to write.
            if (combinations.Count == 0)
            {
                ShowPdfMessage(AppLanguage.T(
                    "Keine Taster-Tastspitzen-Kombination hat im gewählten Datumsbereich mindestens zwei Datensätze und einen Diagrammwert.",
                    "No probe-tip combination has at least two records and one chart value in the selected date range.",
                    "Nessuna combinazione tastatore-punta ha almeno due record e un valore del grafico nell'intervallo di date selezionato.",
                    "Ninguna combinación palpador-punta tiene al menos dos registros y un valor de gráfico en el rango de fechas seleccionado."));
                return;
            }
            // Some combinations are skipped; only an explicit Yes continues with the rest.
            if (skipped.Count > 0 && MessageBox.Show(this,
                    AppLanguage.T(
                        "Einige Taster-Tastspitzen-Kombinationen können nicht exportiert werden, weil sie weniger als zwei Datensätze oder keine Diagrammwerte haben:",
                        "Some probe-tip combinations cannot be exported because they have fewer than two records or no chart values:",
                        "Alcune combinazioni tastatore-punta non possono essere esportate perché hanno meno di due record o nessun valore del grafico:",
                        "Algunas combinaciones palpador-punta no se pueden exportar porque tienen menos de dos registros o ningún valor de gráfico:")
                        + Environment.NewLine + ListCombinations(skipped)
                        + Environment.NewLine + Environment.NewLine
                        + AppLanguage.T("Mit den übrigen Kombinationen fortfahren?", "Continue with the remaining combinations?", "Continuare con le combinazioni rimanenti?", "¿Continuar con las combinaciones restantes?"),
                    PdfExportTitle,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
        }

        var dialog = new SaveFileDialog
        {
            Title = AppLanguage.T("Kalibrierungsergebnisse als PDF speichern", "Save qualification results as PDF", "Salva i risultati di qualificazione come PDF", "Guardar los resultados de calificación como PDF"),
            Filter = AppLanguage.T("PDF-Dateien (*.pdf)|*.pdf", "PDF files (*.pdf)|*.pdf", "File PDF (*.pdf)|*.pdf", "Archivos PDF (*.pdf)|*.pdf"),
            // The question below names the file in the program's own language.
            OverwritePrompt = false
        };
        // Cancelling ends without writing.
        if (dialog.ShowDialog(this) != true)
            return;
        string path;
        try
        {
            // The full path is used for the comparison with imported files, for the existence
            // check and in the messages.
            path = Path.GetFullPath(dialog.FileName);
        }
        catch (Exception exception) when (exception is ArgumentException or NotSupportedException or PathTooLongException or SecurityException)
        {
            ShowPdfMessage(AppLanguage.T("Der Dateiname ist ungültig:", "The file name is invalid:", "Il nome del file non è valido:", "El nombre de archivo no es válido:") + " " + dialog.FileName);
            return;
        }
        // Compared case-insensitively, so a PDF cannot be written over a file whose rows are
        // loaded.
        if (_importedPaths.Contains(path, StringComparer.OrdinalIgnoreCase))
        {
            ShowPdfMessage(AppLanguage.T("Die importierte Datei darf nicht überschrieben werden.", "The imported file must not be overwritten.", "Il file importato non può essere sovrascritto.", "El archivo importado no se puede sobrescribir."));
            return;
        }
        var newLine = Environment.NewLine;
        // Asks its own overwrite question, since OverwritePrompt is off; only Yes continues, and
        // WritePdf may then replace the file.
        if (File.Exists(path) && MessageBox.Show(this,
                AppLanguage.T($"Die Datei existiert bereits:{newLine}{path}{newLine}Überschreiben?", $"The file already exists:{newLine}{path}{newLine}Overwrite it?", $"Il file esiste già:{newLine}{path}{newLine}Sovrascriverlo?", $"El archivo ya existe:{newLine}{path}{newLine}¿Sobrescribirlo?"),
                AppLanguage.T("PDF-Datei ersetzen", "Replace PDF file", "Sostituisci il file PDF", "Reemplazar archivo PDF"),
                MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            return;

        try
        {
            // overwrite true, since an existing file has been confirmed above.
            WritePdf(path, rows, columns, combinations, overwrite: true);
        }
        catch (Exception exception) when (IsPdfError(exception))
        {
            // Failures are shown and end the save; other exception types are not caught here.
            MessageBox.Show(this,
                AppLanguage.T("Die PDF-Datei konnte nicht gespeichert werden:", "The PDF file could not be saved:", "Impossibile salvare il file PDF:", "No se pudo guardar el archivo PDF:") + newLine + exception.Message,
                AppLanguage.T("PDF-Export fehlgeschlagen", "PDF export failed", "Esportazione PDF non riuscita", "Error en la exportación PDF"),
                MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }
        // Only an explicit Yes opens the saved file.
        if (MessageBox.Show(this,
                AppLanguage.T("PDF gespeichert:", "PDF saved:", "PDF salvato:", "PDF guardado:") + newLine + path + newLine
                    + AppLanguage.T("PDF jetzt öffnen?", "Open the PDF now?", "Aprire ora il PDF?", "¿Abrir el PDF ahora?"),
                PdfExportTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
            return;
        try
        {
            // The shell opens the PDF with the application registered for it.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
        {
            // The file is already written; only opening it failed.
            MessageBox.Show(this,
                AppLanguage.T("Die PDF-Datei wurde gespeichert, konnte aber nicht geöffnet werden:", "The PDF file was saved, but could not be opened:", "Il file PDF è stato salvato, ma non è stato possibile aprirlo:", "El archivo PDF se guardó, pero no se pudo abrir:") + " " + exception.Message,
                AppLanguage.T("PDF konnte nicht geöffnet werden", "Could not open PDF", "Impossibile aprire il PDF", "No se pudo abrir el PDF"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }

    /// <summary>
    /// Formats the table's cells with the stored settings at the time they are shown: numbers with
    /// the decimal places, the qualification date and time in the stored formats.
    /// </summary>
    private sealed class CellFormatter(MainWindow window) : IValueConverter
    {
        /// <summary>
        /// Settings are read at each call, so refreshing the view after a settings change formats
        /// the cells again. Decimals use the stored decimal places, and times use the same
        /// FormatTime as the PDF. Other values use their culture string, and null gives an empty
        /// text.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
        {
            decimal number => NumberFormatting.Format(number, window._settings.DecimalPlaces),
            DateTime date => date.ToString(window.DateFormat, CultureInfo.CurrentCulture),
            TimeSpan time => QualificationPdfExporter.FormatTime(time, window._settings.TimeFormatIndex),
            _ => System.Convert.ToString(value, CultureInfo.CurrentCulture) ?? ""
        };

        /// <summary>
        /// Only the direction from value to cell text is supported.
        /// </summary>
        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
