/*
 * Loads probe-qualification rows from a delimited text file into read-only result objects, and
 * guesses the file's field and decimal separators beforehand. DetectSeparators and LoadFromFile
 * each open their own parser over the file. Both pass through the same steps: choose an encoding,
 * read and validate the header into a name-to-index map, then read each row by column name.
 * Separator detection does not read the whole file. It tries each candidate delimiter on the
 * header, then samples the rows that follow to decide between point and comma. LoadFromFile parses
 * every row and stops at the first bad value.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.FileIO;

namespace ProbeQualificationViewer;

/// <summary>
/// Holds one parsed row as immutable values. It also derives flags from those values that callers
/// use to classify or highlight the row.
/// </summary>
public sealed class QualificationResult
{
    /// <summary>
    /// Every value is stored exactly as passed in. The only work done here is computing the
    /// reference/master flag once from probeName.
    /// </summary>
    internal QualificationResult(
        DateTimeOffset timestamp,
        string probeName,
        string tipName,
        string sphereName,
        decimal sphereDiameter,
        decimal? formDeviationThreshold,
        decimal? moveSpeed,
        decimal? retract,
        decimal? shrinkElevationAngle,
        decimal? form,
        decimal? offsetActualX,
        decimal? offsetActualY,
        decimal? offsetActualZ,
        string qualificationAlgorithm,
        decimal? quality,
        decimal? radiusDeviation,
        decimal? sigma,
        bool? useTraxResultsIfAvailable = null,
        decimal? scanningRadiusDeviation = null,
        decimal? scanningStandardDeviation = null,
        decimal? standardDeviationThreshold = null,
        decimal? maxError = null,
        decimal? meanError = null,
        decimal? minError = null,
        decimal? numberOfPoints = null,
        decimal? standardDeviation = null,
        decimal? maxErr = null)
    {
        Timestamp = timestamp;
        ProbeName = probeName;
        TipName = tipName;
        SphereName = sphereName;
        SphereDiameter = sphereDiameter;
        FormDeviationThreshold = formDeviationThreshold;
        MoveSpeed = moveSpeed;
        Retract = retract;
        ShrinkElevationAngle = shrinkElevationAngle;
        Form = form;
        OffsetActualX = offsetActualX;
        OffsetActualY = offsetActualY;
        OffsetActualZ = offsetActualZ;
        QualificationAlgorithm = qualificationAlgorithm;
        Quality = quality;
        RadiusDeviation = radiusDeviation;
        Sigma = sigma;
        UseTraxResultsIfAvailable = useTraxResultsIfAvailable;
        ScanningRadiusDeviation = scanningRadiusDeviation;
        ScanningStandardDeviation = scanningStandardDeviation;
        StandardDeviationThreshold = standardDeviationThreshold;
        MaxError = maxError;
        MeanError = meanError;
        MinError = minError;
        NumberOfPoints = numberOfPoints;
        StandardDeviation = standardDeviation;
        MaxErr = maxErr;
        // Splits the probe name into words and checks whether any word starts with a marker,
        // ignoring case. For example, "RefProbe1" splits into "Ref" and "Probe1", and
        // "probe_master" splits into "probe" and "master", so both give true. Empty tokens, such
        // as the one a leading separator produces, are skipped.
        IsReferenceOrMasterProbe = NameTokenSeparator.Split(probeName).Any(token =>
            token.Length > 0 &&
            ReferenceProbeMarkers.Any(marker => token.StartsWith(marker, StringComparison.OrdinalIgnoreCase)));
    }

    [Browsable(false)]
    public DateTimeOffset Timestamp { get; }

    /// <summary>
    /// Both date and time are taken after conversion to this machine's local time zone. So 23:30 at
    /// offset +00:00, read on a machine at +02:00, shows the next day at 01:30.
    /// </summary>
    public DateTime QualificationDate => Timestamp.LocalDateTime.Date;

    public TimeSpan QualificationTime => Timestamp.LocalDateTime.TimeOfDay;

    public string ProbeName { get; }

    public string TipName { get; }

    public string SphereName { get; }

    public decimal SphereDiameter { get; }

    public decimal? FormDeviationThreshold { get; }

    public decimal? MoveSpeed { get; }

    public decimal? Retract { get; }

    public decimal? ShrinkElevationAngle { get; }

    public decimal? Form { get; }

    public decimal? OffsetActualX { get; }

    public decimal? OffsetActualY { get; }

    public decimal? OffsetActualZ { get; }

    public string QualificationAlgorithm { get; }

    public decimal? Quality { get; }

    public decimal? RadiusDeviation { get; }

    public decimal? Sigma { get; }

    public bool? UseTraxResultsIfAvailable { get; }

    public decimal? ScanningRadiusDeviation { get; }

    public decimal? ScanningStandardDeviation { get; }

    public decimal? StandardDeviationThreshold { get; }

    public decimal? MaxError { get; }

    public decimal? MeanError { get; }

    public decimal? MinError { get; }

    public decimal? NumberOfPoints { get; }

    public decimal? StandardDeviation { get; }

    public decimal? MaxErr { get; }

    /// <summary>
    /// The algorithm name is compared ordinally and ignoring case, so "fastcal" also counts as
    /// FastCal.
    /// </summary>
    internal bool IsLineLaserQualification =>
        string.Equals(QualificationAlgorithm, "LineLaserQualification", StringComparison.OrdinalIgnoreCase);

    internal bool IsFastCalQualification =>
        string.Equals(QualificationAlgorithm, "FastCal", StringComparison.OrdinalIgnoreCase);

    internal bool HasOffset =>
        OffsetActualX is not null || OffsetActualY is not null || OffsetActualZ is not null;

    /// <summary>
    /// False whenever either value is missing. A form exactly equal to the threshold does not count
    /// as exceeded.
    /// </summary>
    internal bool IsFormThresholdExceeded =>
        Form is decimal form && FormDeviationThreshold is decimal threshold && form > threshold;

    /// <summary>
    /// Applies only to line-laser rows. For any other algorithm this is false, even when both
    /// values are present and the deviation is above the threshold.
    /// </summary>
    internal bool IsStandardDeviationThresholdExceeded =>
        IsLineLaserQualification &&
        StandardDeviation is decimal standardDeviation &&
        StandardDeviationThreshold is decimal threshold &&
        standardDeviation > threshold;

    /// <summary>
    /// Computed once in the constructor, because the probe name cannot change afterwards.
    /// </summary>
    internal bool IsReferenceOrMasterProbe { get; }

    private static readonly string[] ReferenceProbeMarkers =
    [
        "ref",
        "referenz",
        "reference",
        "riferimento",
        "referencia",
        "master",
        "maestro",
        "maestra"
    ];

    /// <summary>
    /// Splits at runs of characters that are neither letters nor digits. It also splits at the
    /// zero-width point between a lowercase and an uppercase letter, so camel-case names break into
    /// words.
    /// </summary>
    private static readonly Regex NameTokenSeparator =
        new("[^\\p{L}\\p{N}]+|(?<=\\p{Ll})(?=\\p{Lu})", RegexOptions.Compiled);
}

/// <summary>
/// A read-only list of results. The constructor is private, so instances only come from
/// LoadFromFile.
/// </summary>
public sealed class QualificationResultCollection : System.Collections.ObjectModel.ReadOnlyCollection<QualificationResult>
{
    private QualificationResultCollection(IList<QualificationResult> results)
        : base(results)
    {
    }

    /// <summary>
    /// Returns a pair with a null in place of any separator it cannot settle. Both parts are null
    /// when the first line contains no candidate, or when more than one candidate yields a valid
    /// header. The decimal separator is null when the sample rows do not decide it. A candidate
    /// counts as valid when its header has unique, non-blank names and every required column.
    /// </summary>
    internal static (string? FieldSeparator, string? DecimalSeparator) DetectSeparators(string path)
    {
        string? detectedFieldSeparator = null;
        string? detectedDecimalSeparator = null;
        string firstLine = ReadFirstLine(path);

        foreach (string candidate in new[] { ";", ",", "\t" })
        {
            // For example, a semicolon header with no comma or tab in it is only ever parsed with
            // the semicolon.
            if (!firstLine.Contains(candidate, StringComparison.Ordinal))
            {
                continue;
            }

            using TextFieldParser parser = OpenParser(path, candidate);
            Dictionary<string, int> candidateColumns;
            try
            {
                // ReadColumns throws FormatException for a header that is blank, duplicated or
                // missing a required column. Those candidates are skipped, not reported.
                candidateColumns = ReadColumns(parser);
            }
            catch (FormatException)
            {
                continue;
            }
            catch (MalformedLineException)
            {
                continue;
            }

            // A second valid candidate makes the choice ambiguous, so nothing is returned. Each
            // candidate's parser is disposed at the end of its own loop pass.
            if (detectedFieldSeparator is not null)
            {
                return (null, null);
            }

            detectedFieldSeparator = candidate;

            // The parser has already consumed the header, so the decimal check starts at the first
            // data row.
            detectedDecimalSeparator = DetectDecimalSeparator(parser, candidateColumns);
        }

        return (detectedFieldSeparator, detectedDecimalSeparator);
    }

    /// <summary>
    /// Reads up to DetectionSampleRows rows from where the parser stands. It returns "." or ","
    /// only when every non-blank numeric value parses with that separator and at least one value
    /// fails with the other. It returns null in four cases: a row has the wrong field count, a line
    /// is malformed, a value parses with neither, or the sample cannot tell the two apart.
    /// </summary>
    private static string? DetectDecimalSeparator(
        TextFieldParser parser,
        Dictionary<string, int> columns)
    {
        // Only numeric columns that are actually present in the header are checked. Absent
        // optional columns are ignored.
        int[] numericColumns = NumericColumns
            .Where(columns.ContainsKey)
            .Select(name => columns[name])
            .ToArray();
        var pointNumberFormat = CreateNumberFormat(".");
        var commaNumberFormat = CreateNumberFormat(",");
        bool everyNumberParsesWithPoint = true;
        bool everyNumberParsesWithComma = true;

        try
        {
            for (int rowsRead = 0; rowsRead < DetectionSampleRows; rowsRead++)
            {
                if (parser.EndOfData)
                {
                    break;
                }

                string[] fields = parser.ReadFields()!;
                // This check also guards the indexing below, since it confirms every column index
                // exists in the row.
                if (fields.Length != columns.Count)
                {
                    return null;
                }

                foreach (int columnIndex in numericColumns)
                {
                    // Blank cells say nothing about the separator, so they count for neither.
                    if (string.IsNullOrWhiteSpace(fields[columnIndex]))
                    {
                        continue;
                    }

                    // NumberStyles.Float does not allow group separators. So "12.5" parses only
                    // with the point format, and "12,5" parses only with the comma format. "12"
                    // parses with both and so leaves both flags unchanged.
                    everyNumberParsesWithPoint &= decimal.TryParse(
                        fields[columnIndex], NumberStyles.Float, pointNumberFormat, out _);
                    everyNumberParsesWithComma &= decimal.TryParse(
                        fields[columnIndex], NumberStyles.Float, commaNumberFormat, out _);

                    if (!everyNumberParsesWithPoint && !everyNumberParsesWithComma)
                    {
                        return null;
                    }
                }
            }
        }
        catch (MalformedLineException)
        {
            return null;
        }

        // If both flags are still true, for instance when every sampled value is a whole number,
        // the answer stays open and null is returned.
        if (everyNumberParsesWithPoint != everyNumberParsesWithComma)
        {
            return everyNumberParsesWithPoint ? "." : ",";
        }

        return null;
    }

    /// <summary>
    /// Parses the whole file or nothing: the first invalid row throws, and no partial collection is
    /// returned. Separators outside the allowed sets are rejected before the file is opened.
    /// </summary>
    public static QualificationResultCollection LoadFromFile(
        string path,
        string fieldSeparator = ";",
        string decimalSeparator = ".")
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentException(AppLanguage.T("Ein Dateipfad ist erforderlich.", "A file path is required.", "È necessario un percorso file.", "Se requiere una ruta de archivo."), nameof(path));
        }

        // The tab is the actual tab character, matching the candidates DetectSeparators can
        // return.
        if (fieldSeparator is not ("," or ";" or "\t"))
        {
            throw new ArgumentException(
                AppLanguage.T("Das Feldtrennzeichen muss Komma, Semikolon oder Tabulator sein.", "The field separator must be a comma, semicolon or tab.", "Il separatore di campo deve essere una virgola, un punto e virgola o una tabulazione.", "El separador de campos debe ser una coma, un punto y coma o un tabulador."),
                nameof(fieldSeparator));
        }

        if (decimalSeparator is not ("." or ","))
        {
            throw new ArgumentException(
                AppLanguage.T("Das Dezimaltrennzeichen muss Punkt oder Komma sein.", "The decimal separator must be a point or comma.", "Il separatore decimale deve essere un punto o una virgola.", "El separador decimal debe ser un punto o una coma."),
                nameof(decimalSeparator));
        }

        NumberFormatInfo numberFormat = CreateNumberFormat(decimalSeparator);
        var results = new List<QualificationResult>();

        using TextFieldParser parser = OpenParser(path, fieldSeparator);
        // Validates the header and fixes the expected field count for every later row.
        Dictionary<string, int> columns = ReadColumns(parser);

        while (!parser.EndOfData)
        {
            // LineNumber refers to the next line to be read, so it must be captured before
            // ReadFields to name the row in error messages.
            long lineNumber = parser.LineNumber;
            string[] fields = parser.ReadFields()!;

            if (fields.Length != columns.Count)
            {
                throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: {columns.Count} Felder erwartet, {fields.Length} gefunden.", $"Line {lineNumber}: expected {columns.Count} fields, found {fields.Length}.", $"Riga {lineNumber}: previsti {columns.Count} campi, trovati {fields.Length}.", $"Línea {lineNumber}: se esperaban {columns.Count} campos, se encontraron {fields.Length}."));
            }

            // Required text fields must not be blank, and sphere_diameter must parse. The other
            // numeric columns become null when they are blank or absent, but they still throw on
            // text that does not parse.
            results.Add(new QualificationResult(
                ReadTimestamp(fields, columns, lineNumber),
                ReadText(fields, columns, "probe_name", lineNumber),
                ReadText(fields, columns, "tip_name", lineNumber),
                ReadText(fields, columns, "sphere_name", lineNumber),
                ReadDecimal(fields, columns, "sphere_diameter", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "FormDeviationThreshold", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "MoveSpeed", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "Retract", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "ShrinkElevationAngle", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "form", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "offsetActualX", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "offsetActualY", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "offsetActualZ", lineNumber, numberFormat),
                ReadText(fields, columns, "qualificationAlgorithm", lineNumber),
                ReadOptionalDecimal(fields, columns, "quality", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "radiusDeviation", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "sigma", lineNumber, numberFormat),
                ReadOptionalBoolean(fields, columns, "UseTraxResultsIfAvailable", lineNumber),
                ReadOptionalDecimal(fields, columns, "scanningRadiusDeviation", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "scanningStandardDeviation", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "StandardDeviationThreshold", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "maxError", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "meanError", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "minError", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "numberOfPoints", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "standardDeviation", lineNumber, numberFormat),
                ReadOptionalDecimal(fields, columns, "max_err", lineNumber, numberFormat)));
        }

        return new QualificationResultCollection(results);
    }

    private static string ReadFirstLine(string path)
    {
        // Uses the encoding guessed for the whole file. A byte order mark, if present, takes
        // precedence because BOM detection is turned on.
        using var reader = new StreamReader(path, DetectEncoding(path), detectEncodingFromByteOrderMarks: true);
        return reader.ReadLine() ?? "";
    }

    /// <summary>
    /// Decides between UTF-8 and code page 1252 by reading the entire file, so the cost grows with
    /// file size. It is called again for each parser that is opened.
    /// </summary>
    private static Encoding DetectEncoding(string path)
    {
        using var inputStream = File.OpenRead(path);
        var byteOrderMark = new byte[4];
        int bytesRead = inputStream.Read(byteOrderMark, 0, byteOrderMark.Length);
        // These are UTF-16 and UTF-32 byte order marks. UTF-8 returned here serves only as a
        // default: both readers are created with BOM detection, which then picks the marked
        // encoding.
        if ((bytesRead >= 2 && byteOrderMark[0] == 0xFF && byteOrderMark[1] == 0xFE) ||
            (bytesRead >= 2 && byteOrderMark[0] == 0xFE && byteOrderMark[1] == 0xFF) ||
            (bytesRead >= 4 && byteOrderMark[0] == 0 && byteOrderMark[1] == 0 &&
             byteOrderMark[2] == 0xFE && byteOrderMark[3] == 0xFF))
        {
            return Encoding.UTF8;
        }

        // Rewinds after the BOM probe so the strict decoder sees the file from its first byte.
        inputStream.Position = 0;
        var strictUtf8 = new UTF8Encoding(false, true).GetDecoder();
        var buffer = new byte[65536];
        var characters = new char[buffer.Length];
        try
        {
            int read;
            while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                strictUtf8.GetChars(buffer, 0, read, characters, 0, flush: false);
            }
            // The final flush makes a multi-byte sequence cut off at the end of the file also
            // raise DecoderFallbackException.
            strictUtf8.GetChars(buffer, 0, 0, characters, 0, flush: true);
            return Encoding.UTF8;
        }
        catch (DecoderFallbackException)
        {
            // Code page encodings are not available by default on .NET Core, so the provider is
            // registered before 1252 is requested. Registering it again is harmless.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1252);
        }
    }

    private static TextFieldParser OpenParser(string path, string fieldSeparator)
    {
        // Quoted fields may contain the delimiter, and surrounding whitespace is trimmed from
        // every field before the values are checked.
        var parser = new TextFieldParser(path, DetectEncoding(path), detectEncoding: true)
        {
            TextFieldType = FieldType.Delimited,
            HasFieldsEnclosedInQuotes = true,
            TrimWhiteSpace = true
        };
        parser.SetDelimiters(fieldSeparator);
        return parser;
    }

    /// <summary>
    /// Starts from the invariant culture, so only the decimal separator differs between the point
    /// and comma formats.
    /// </summary>
    private static NumberFormatInfo CreateNumberFormat(string decimalSeparator)
    {
        var numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        numberFormat.NumberDecimalSeparator = decimalSeparator;
        return numberFormat;
    }

    /// <summary>
    /// Consumes the first record as the header and maps each name to its zero-based index. It
    /// throws FormatException if the file is empty, if a name is blank or repeated, or if any
    /// required column is missing. Error messages give the column position counting from 1.
    /// </summary>
    private static Dictionary<string, int> ReadColumns(TextFieldParser parser)
    {
        if (parser.EndOfData)
        {
            throw new FormatException(AppLanguage.T("Die Datei enthält keine Kopfzeile.", "The file contains no header row.", "Il file non contiene una riga di intestazione.", "El archivo no contiene una fila de encabezado."));
        }

        string[] headers = parser.ReadFields()!;
        // Names match ignoring case, so "Form" and "form" count as the same column, which makes
        // them a duplicate.
        var columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        for (int columnIndex = 0; columnIndex < headers.Length; columnIndex++)
        {
            if (string.IsNullOrWhiteSpace(headers[columnIndex]) || columns.ContainsKey(headers[columnIndex]))
            {
                throw new FormatException(AppLanguage.T($"Ungültiger oder mehrfach vorhandener Spaltenname in Spalte {columnIndex + 1}.", $"Invalid or duplicate column name in column {columnIndex + 1}.", $"Nome di colonna non valido o duplicato nella colonna {columnIndex + 1}.", $"Nombre de columna no válido o duplicado en la columna {columnIndex + 1}."));
            }

            columns.Add(headers[columnIndex], columnIndex);
        }

        foreach (string requiredColumn in RequiredColumns)
        {
            if (!columns.ContainsKey(requiredColumn))
            {
                throw new FormatException(AppLanguage.T("Die erforderliche Spalte '" + requiredColumn + "' fehlt.", "Required column '" + requiredColumn + "' is missing.", "Manca la colonna obbligatoria '" + requiredColumn + "'.", "Falta la columna obligatoria '" + requiredColumn + "'."));
            }
        }

        return columns;
    }

    /// <summary>
    /// Returns the field unchanged. A value that is empty or only whitespace is rejected.
    /// </summary>
    private static string ReadText(string[] fields, Dictionary<string, int> columns, string column, long lineNumber)
    {
        string value = fields[columns[column]];
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: Spalte '{column}' ist leer.", $"Line {lineNumber}: column '{column}' is empty.", $"Riga {lineNumber}: la colonna '{column}' è vuota.", $"Línea {lineNumber}: la columna '{column}' está vacía."));
        }

        return value;
    }

    private static decimal ReadDecimal(
        string[] fields,
        Dictionary<string, int> columns,
        string column,
        long lineNumber,
        NumberFormatInfo numberFormat)
    {
        string value = fields[columns[column]];
        if (!decimal.TryParse(value, NumberStyles.Float, numberFormat, out decimal result))
        {
            throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: Ungültige Dezimalzahl in Spalte '{column}': '{value}'.", $"Line {lineNumber}: invalid decimal number in column '{column}': '{value}'.", $"Riga {lineNumber}: numero decimale non valido nella colonna '{column}': '{value}'.", $"Línea {lineNumber}: número decimal no válido en la columna '{column}': '{value}'."));
        }

        return result;
    }

    /// <summary>
    /// Returns null in two cases: the column is absent from the header, or the cell is blank. Text
    /// in any other form must parse with the chosen decimal separator.
    /// </summary>
    private static decimal? ReadOptionalDecimal(
        string[] fields,
        Dictionary<string, int> columns,
        string column,
        long lineNumber,
        NumberFormatInfo numberFormat)
    {
        if (!columns.TryGetValue(column, out int columnIndex) || string.IsNullOrWhiteSpace(fields[columnIndex]))
        {
            return null;
        }

        string value = fields[columnIndex];
        if (!decimal.TryParse(value, NumberStyles.Float, numberFormat, out decimal result))
        {
            throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: Ungültige Dezimalzahl in Spalte '{column}': '{value}'.", $"Line {lineNumber}: invalid decimal number in column '{column}': '{value}'.", $"Riga {lineNumber}: numero decimale non valido nella colonna '{column}': '{value}'.", $"Línea {lineNumber}: número decimal no válido en la columna '{column}': '{value}'."));
        }

        return result;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case. Values such as "1" or "yes"
    /// throw FormatException.
    /// </summary>
    private static bool? ReadOptionalBoolean(
        string[] fields,
        Dictionary<string, int> columns,
        string column,
        long lineNumber)
    {
        if (!columns.TryGetValue(column, out int columnIndex) || string.IsNullOrWhiteSpace(fields[columnIndex]))
        {
            return null;
        }

        string value = fields[columnIndex];
        if (!bool.TryParse(value, out bool result))
        {
            throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: Ungültiger Wahrheitswert in Spalte '{column}': '{value}'.", $"Line {lineNumber}: invalid Boolean value in column '{column}': '{value}'.", $"Riga {lineNumber}: valore booleano non valido nella colonna '{column}': '{value}'.", $"Línea {lineNumber}: valor booleano no válido en la columna '{column}': '{value}'."));
        }

        return result;
    }

    /// <summary>
    /// Parsed with invariant-culture formats. A timestamp without an offset is taken as local time.
    /// </summary>
    private static DateTimeOffset ReadTimestamp(string[] fields, Dictionary<string, int> columns, long lineNumber)
    {
        string value = fields[columns["time_stamp"]];
        if (!DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset result))
        {
            throw new FormatException(AppLanguage.T($"Zeile {lineNumber}: Ungültiger Zeitstempel in Spalte 'time_stamp': '{value}'.", $"Line {lineNumber}: invalid timestamp in column 'time_stamp': '{value}'.", $"Riga {lineNumber}: data e ora non valide nella colonna 'time_stamp': '{value}'.", $"Línea {lineNumber}: marca de tiempo no válida en la columna 'time_stamp': '{value}'."));
        }

        return result;
    }

    /// <summary>
    /// Presence of these columns is enforced in the header. Still, only the text fields, time_stamp
    /// and sphere_diameter must hold a value in each row.
    /// </summary>
    private static readonly string[] RequiredColumns =
    [
        "time_stamp",
        "probe_name",
        "tip_name",
        "sphere_name",
        "sphere_diameter",
        "MoveSpeed",
        "Retract",
        "ShrinkElevationAngle",
        "form",
        "offsetActualX",
        "offsetActualY",
        "offsetActualZ",
        "qualificationAlgorithm",
        "quality",
        "radiusDeviation",
        "sigma"
    ];

    /// <summary>
    /// These are the columns whose values are sampled when guessing the decimal separator.
    /// </summary>
    private static readonly string[] NumericColumns =
    [
        "sphere_diameter",
        "FormDeviationThreshold",
        "MoveSpeed",
        "Retract",
        "ShrinkElevationAngle",
        "form",
        "offsetActualX",
        "offsetActualY",
        "offsetActualZ",
        "quality",
        "radiusDeviation",
        "sigma",
        "scanningRadiusDeviation",
        "scanningStandardDeviation",
        "StandardDeviationThreshold",
        "maxError",
        "meanError",
        "minError",
        "numberOfPoints",
        "standardDeviation",
        "max_err"
    ];

    /// <summary>
    /// This caps how many data rows each separator candidate reads during detection.
    /// </summary>
    private const int DetectionSampleRows = 50;
}
