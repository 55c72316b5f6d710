/*
 * A settings dialog that receives the current choices as list positions, fills its labels and
 * drop-down lists with text in the active language, and preselects those positions. After the
 * dialog closes, the caller reads the chosen positions back through the index properties. Only the
 * Save handler sets a result, so a true return from ShowDialog marks the values as confirmed.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ProbeQualificationViewer
{
    /// <summary>
    /// General settings for the application
    /// </summary>
    public partial class GeneralSettingsWindow : Window
    {
        /// <summary>
        /// Each argument is a position in the matching drop-down list, not a separator or format
        /// string. decimalPlaces is both the position and the number of places.
        /// </summary>
        internal GeneralSettingsWindow(int fieldIndex, int decimalIndex, int dateIndex, int timeIndex, int decimalPlaces)
        {
            // Must run before any other line, because the named controls used below exist only
            // once the markup is loaded.
            InitializeComponent();

            // Translate all Dialog strings.
            Title = AppLanguage.T("Einstellungen", "Settings", "Impostazioni", "Configuración");
            fieldLabel.Text = AppLanguage.T("Feldtrennzeichen:", "Field separator:", "Separatore di campo:", "Separador de campos:");
            decimalLabel.Text = AppLanguage.T("Dezimaltrennzeichen:", "Decimal separator:", "Separatore decimale:", "Separador decimal:");
            dateLabel.Text = AppLanguage.T("Datumsformat:", "Date format:", "Formato data:", "Formato de fecha:");
            timeLabel.Text = AppLanguage.T("Uhrzeitformat:", "Time format:", "Formato ora:", "Formato de hora:");
            placesLabel.Text = AppLanguage.T("Nachkommastellen:", "Decimal places:", "Cifre decimali:", "Decimales:");
            saveButton.Content = AppLanguage.T("Speichern", "Save", "Salva", "Guardar");
            cancelButton.Content = AppLanguage.T("Abbrechen", "Cancel", "Annulla", "Cancelar");

            // The order of items in every list defines what each index means to callers. For
            // example, position 2 here is Tab, so reordering or inserting items changes how saved
            // indices are read.
            fieldComboBox.ItemsSource = new[] {
                AppLanguage.T("Semikolon (;)", "Semicolon (;)", "Punto e virgola (;)", "Punto y coma (;)"),
                AppLanguage.T("Komma (,)", "Comma (,)", "Virgola (,)", "Coma (,)"),
                AppLanguage.T("Tabulator", "Tab", "Tabulazione", "Tabulador")
            };
            decimalComboBox.ItemsSource = new[] {
                AppLanguage.T("Punkt (.)", "Point (.)", "Punto (.)", "Punto (.)"),
                AppLanguage.T("Komma (,)", "Comma (,)", "Virgola (,)", "Coma (,)")
            };
            dateComboBox.ItemsSource = new[] {
                AppLanguage.T("Systemformat", "System format", "Formato di sistema", "Formato del sistema"),
                AppLanguage.T("JJJJ-MM-TT", "YYYY-MM-DD", "AAAA-MM-GG", "AAAA-MM-DD"),
                AppLanguage.T("TT.MM.JJJJ", "DD.MM.YYYY", "GG.MM.AAAA", "DD.MM.AAAA"),
                AppLanguage.T("MM/TT/JJJJ", "MM/DD/YYYY", "MM/GG/AAAA", "MM/DD/AAAA")
            };
            timeComboBox.ItemsSource = new[] {
                AppLanguage.T("Mit Sekunden und Bruchteilen", "Seconds and fractions", "Secondi e frazioni", "Segundos y fracciones"),
                "HH:mm:ss",
                "HH:mm",
                "hh:mm:ss AM/PM",
                "hh:mm AM/PM"
            };
            // Items "0".."10" make each item's SelectedIndex equal to its decimal-place count, so
            // DecimalPlaces maps index to count with no conversion. The range covers 0 to
            // MaximumDecimalPlaces places.
            placesComboBox.ItemsSource = Enumerable.Range(0, NumberFormatting.MaximumDecimalPlaces + 1).Select(value => value.ToString(CultureInfo.InvariantCulture)).ToArray();
            // The indices are applied only after every ItemsSource is filled, since each one
            // points into those item arrays.
            fieldComboBox.SelectedIndex = fieldIndex;
            decimalComboBox.SelectedIndex = decimalIndex;
            dateComboBox.SelectedIndex = dateIndex;
            timeComboBox.SelectedIndex = timeIndex;
            placesComboBox.SelectedIndex = decimalPlaces;
        }

        /// <summary>
        /// Each property reads the control live, so it returns -1 if nothing is selected.
        /// </summary>
        internal int FieldIndex => fieldComboBox.SelectedIndex;
        internal int DecimalIndex => decimalComboBox.SelectedIndex;
        internal int DateIndex => dateComboBox.SelectedIndex;
        internal int TimeIndex => timeComboBox.SelectedIndex;
        internal int DecimalPlaces => placesComboBox.SelectedIndex;

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
