/*
 * Holds the order and visibility of the result-table columns, where each column is a browsable
 * property of QualificationResult found through TypeDescriptor. The string constructor rebuilds a
 * layout from the text Serialize writes, or from an older semicolon list of selected names, and
 * always ends with every browsable property present in Order. The sequence constructor takes its
 * lists as given. Caption turns a property name into the localized header shown for that column.
 */
using System.Collections;
using System.ComponentModel;

namespace ProbeQualificationViewer;

/// <summary>
/// Order lists column names in display sequence; Selected is the subset that is shown, compared
/// case-sensitively.
/// </summary>
internal sealed class ColumnLayout
{
    /// <summary>
    /// The saved layout is parsed first, and the legacy selection is used only when that yields no
    /// valid column, so a stored layout in the new format always wins.
    /// </summary>
    public ColumnLayout(string? serialized, string? legacySelection = null)
    {
        // Browsable property names in TypeDescriptor order; only these names are accepted from
        // either string, and this order is used for columns missing from it.
        var available = TypeDescriptor.GetProperties(typeof(QualificationResult))
            .Cast<PropertyDescriptor>()
            .Where(property => property.IsBrowsable)
            .Select(property => property.Name)
            .ToArray();
        Order = new List<string>();
        Selected = new HashSet<string>(StringComparer.Ordinal);

        // Each token is a sign followed by a name: "+ProbeName;-TipName" gives Order [ProbeName,
        // TipName] with only ProbeName selected. Tokens of one character, tokens without a leading
        // sign, unknown names and repeats of an earlier name are skipped, so a name's first
        // occurrence decides its place and state.
        if (!string.IsNullOrEmpty(serialized))
            foreach (var part in serialized.Split(';'))
                if (part.Length > 1 && (part[0] is '+' or '-'))
                {
                    var name = part[1..];
                    if (available.Contains(name, StringComparer.Ordinal) && !Order.Contains(name, StringComparer.Ordinal))
                    {
                        Order.Add(name);
                        if (part[0] == '+') Selected.Add(name);
                    }
                }

        // Legacy input lists only selected names; columns keep the property order, and unlisted
        // ones are unselected.
        if (Order.Count == 0 && !string.IsNullOrEmpty(legacySelection))
        {
            var selected = new HashSet<string>(legacySelection.Split(';'), StringComparer.Ordinal);
            // The single Timestamp column is replaced by its date and time columns, both selected.
            if (selected.Remove("Timestamp")) { selected.Add("QualificationDate"); selected.Add("QualificationTime"); }
            foreach (var name in available) { Order.Add(name); if (selected.Contains(name)) Selected.Add(name); }
        }
        // Browsable properties not named in the saved text are appended at the end and selected.
        // After the legacy branch every name is already present, so this loop adds nothing there.
        foreach (var name in available)
            if (!Order.Contains(name, StringComparer.Ordinal)) { Order.Add(name); Selected.Add(name); }
    }

    /// <summary>
    /// Takes order and selection without checking them against the browsable properties; a name
    /// only in selected stays in Selected but is never written by Serialize.
    /// </summary>
    public ColumnLayout(IEnumerable<string> order, IEnumerable<string> selected)
    {
        Order = new List<string>(order);
        Selected = new HashSet<string>(selected, StringComparer.Ordinal);
    }

    public List<string> Order { get; }
    public HashSet<string> Selected { get; }

    /// <summary>
    /// Writes each name in Order prefixed with + if selected and - otherwise, joined by semicolons,
    /// which is the format the string constructor reads back.
    /// </summary>
    public string Serialize() => string.Join(";", Order.Select(name => (Selected.Contains(name) ? "+" : "-") + name));

    /// <summary>
    /// Passes German, English, Italian and Spanish texts for a known column to AppLanguage.T; any
    /// other name is returned unchanged.
    /// </summary>
    public static string Caption(string name) => name switch
    {
        nameof(QualificationResult.QualificationDate) => AppLanguage.T("Einmessdatum", "Qualification date", "Data di calibrazione", "Fecha de calibración"),
        nameof(QualificationResult.QualificationTime) => AppLanguage.T("Einmesszeit", "Qualification time", "Ora di calibrazione", "Hora de calibración"),
        nameof(QualificationResult.ProbeName) => AppLanguage.T("Tastername", "Probe name", "Nome del tastatore", "Nombre de la sonda"),
        nameof(QualificationResult.TipName) => AppLanguage.T("Tastspitzenname", "Tip name", "Nome della punta", "Nombre de la punta"),
        nameof(QualificationResult.SphereName) => AppLanguage.T("Kugelname", "Sphere name", "Nome della sfera", "Nombre de la esfera"),
        nameof(QualificationResult.SphereDiameter) => AppLanguage.T("Kugeldurchmesser", "Sphere diameter", "Diametro della sfera", "Diámetro de la esfera"),
        nameof(QualificationResult.FormDeviationThreshold) => AppLanguage.T("Formabweichungsgrenze", "Form deviation threshold", "Limite di deviazione della forma", "Límite de desviación de forma"),
        nameof(QualificationResult.MoveSpeed) => AppLanguage.T("Fahrgeschwindigkeit", "Move speed", "Velocità di movimento", "Velocidad de movimiento"),
        nameof(QualificationResult.Retract) => AppLanguage.T("Rückzug", "Retract", "Retrazione", "Retracción"),
        nameof(QualificationResult.ShrinkElevationAngle) => AppLanguage.T("Winkeleinschränkung", "Angle restriction", "Limitazione dell'angolo", "Restricción del ángulo"),
        nameof(QualificationResult.Form) => AppLanguage.T("Form", "Form", "Forma", "Forma"),
        nameof(QualificationResult.OffsetActualX) => AppLanguage.T("Tasteroffset X", "Probe offset X", "Offset tastatore X", "Desfase de sonda X"),
        nameof(QualificationResult.OffsetActualY) => AppLanguage.T("Tasteroffset Y", "Probe offset Y", "Offset tastatore Y", "Desfase de sonda Y"),
        nameof(QualificationResult.OffsetActualZ) => AppLanguage.T("Tasteroffset Z", "Probe offset Z", "Offset tastatore Z", "Desfase de sonda Z"),
        nameof(QualificationResult.QualificationAlgorithm) => AppLanguage.T("Kalibrieralgorithmus", "Qualification algorithm", "Algoritmo di calibrazione", "Algoritmo de calibración"),
        nameof(QualificationResult.Quality) => AppLanguage.T("Qualität", "Quality", "Qualità", "Calidad"),
        nameof(QualificationResult.RadiusDeviation) => AppLanguage.T("Radiusabweichung", "Radius deviation", "Deviazione del raggio", "Desviación del radio"),
        nameof(QualificationResult.Sigma) => AppLanguage.T("Standardabweichung", "Sigma", "Sigma", "Sigma"),
        nameof(QualificationResult.UseTraxResultsIfAvailable) => AppLanguage.T("Benutze TRAX-Ergebnisse, wenn verfügbar", "Use TRAX results if available", "Usa i risultati TRAX se disponibili", "Usar resultados TRAX si están disponibles"),
        nameof(QualificationResult.ScanningRadiusDeviation) => AppLanguage.T("Scan Radiusabweichung", "Scanning radius deviation", "Deviazione del raggio di scansione", "Desviación del radio de escaneo"),
        nameof(QualificationResult.ScanningStandardDeviation) => AppLanguage.T("Scan Standardabweichung", "Scanning standard deviation", "Deviazione standard di scansione", "Desviación estándar de escaneo"),
        nameof(QualificationResult.StandardDeviationThreshold) => AppLanguage.T("Standardabweichungsgrenze", "Standard deviation threshold", "Limite di deviazione standard", "Límite de desviación estándar"),
        nameof(QualificationResult.MaxError) => AppLanguage.T("Maximaler Fehler", "Maximum error", "Errore massimo", "Error máximo"),
        nameof(QualificationResult.MeanError) => AppLanguage.T("Mittlerer Fehler", "Mean error", "Errore medio", "Error medio"),
        nameof(QualificationResult.MinError) => AppLanguage.T("Minimaler Fehler", "Minimum error", "Errore minimo", "Error mínimo"),
        nameof(QualificationResult.NumberOfPoints) => AppLanguage.T("Anzahl Punkte", "Number of points", "Numero di punti", "Número de puntos"),
        nameof(QualificationResult.StandardDeviation) => AppLanguage.T("Standardabweichung", "Standard deviation", "Deviazione standard", "Desviación estándar"),
        nameof(QualificationResult.MaxErr) => AppLanguage.T("Maximaler Fehler", "Maximum error", "Errore massimo", "Error máximo"),
        _ => name
    };
}
