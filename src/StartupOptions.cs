/*
 * Turns command-line arguments into a StartupOptions record: absolute input paths, up to three PDF
 * output paths and an exit flag. One pass over the arguments sorts each one into an option, the
 * path after a PDF option, or an input file. After a bare "--", every later argument counts as an
 * input. Checks on the collected set follow the loop. Any violation throws ArgumentException with
 * a message in the current app language.
 */
using System.IO;

namespace ProbeQualificationViewer;

internal sealed record StartupOptions(
    string[] InputPaths,
    string? TablePdfPath,
    string? TrendPdfPath,
    bool ExitAfterExport = false,
    string? CombinedPdfPath = null)
{
    internal static StartupOptions Parse(string[] args)
    {
        var inputs = new List<string>();
        string? table = null;
        string? trend = null;
        string? combined = null;
        var exit = false;
        // Once "--" has been seen, later options and even a second "--" are taken as input paths,
        // so "a.txt -- --table-pdf" yields the two inputs "a.txt" and "--table-pdf".
        var forceInput = false;

        for (var i = 0; i < args.Length; i++)
        {
            var argument = args[i];
            if (!forceInput && argument == "--")
            {
                forceInput = true;
                continue;
            }

            if (!forceInput
                && argument is "--table-pdf" or "--trend-pdf" or "--combined-pdf")
            {
                // The pre-increment consumes the next argument as the path. A missing, blank or
                // "--"-prefixed value is rejected, so "--table-pdf --exit-after-export" does not
                // treat the option as a file name.
                if (++i == args.Length || string.IsNullOrWhiteSpace(args[i]) || args[i].StartsWith("--", StringComparison.Ordinal))
                    throw new ArgumentException(AppLanguage.T("PDF-Pfad fehlt nach: ", "Missing PDF path after: ", "Percorso PDF mancante dopo: ", "Falta la ruta PDF después de: ") + argument);

                if (argument == "--table-pdf")
                {
                    if (table is not null)
                        throw new ArgumentException(AppLanguage.T("Option mehrfach angegeben: ", "Option specified more than once: ", "Opzione specificata più volte: ", "Opción especificada más de una vez: ") + argument);
                    // GetFullPath resolves relative paths against the current directory, which
                    // lets the later duplicate and overwrite checks compare absolute paths.
                    table = Path.GetFullPath(args[i]);
                }
                else if (argument == "--trend-pdf")
                {
                    if (trend is not null)
                        throw new ArgumentException(AppLanguage.T("Option mehrfach angegeben: ", "Option specified more than once: ", "Opzione specificata più volte: ", "Opción especificada más de una vez: ") + argument);
                    trend = Path.GetFullPath(args[i]);
                }
                else
                {
                    if (combined is not null)
                        throw new ArgumentException(AppLanguage.T("Option mehrfach angegeben: ", "Option specified more than once: ", "Opzione specificata più volte: ", "Opción especificada más de una vez: ") + argument);
                    combined = Path.GetFullPath(args[i]);
                }
                continue;
            }

            if (!forceInput && argument == "--exit-after-export")
            {
                if (exit)
                    throw new ArgumentException(AppLanguage.T("Option mehrfach angegeben: ", "Option specified more than once: ", "Opzione specificata più volte: ", "Opción especificada más de una vez: ") + argument);
                exit = true;
                continue;
            }
            // Only "--"-prefixed arguments count as unknown options; a single-dash argument such
            // as "-x" falls through and becomes an input path.
            if (!forceInput && argument.StartsWith("--", StringComparison.Ordinal))
                throw new ArgumentException(AppLanguage.T("Unbekanntes Argument: ", "Unknown argument: ", "Argomento sconosciuto: ", "Argumento desconocido: ") + argument);
            // This check also runs after "--", so a whitespace-only input is rejected in every
            // position.
            if (string.IsNullOrWhiteSpace(argument))
                throw new ArgumentException(AppLanguage.T("Ein Dateipfad ist erforderlich.", "A file path is required.", "È necessario un percorso file.", "Se requiere una ruta de archivo."));
            inputs.Add(Path.GetFullPath(argument));
        }

        if (inputs.Count == 0 && (table is not null || trend is not null || combined is not null))
            throw new ArgumentException(AppLanguage.T("Für den PDF-Export ist mindestens eine Eingabedatei erforderlich.", "At least one input file is required for PDF export.", "Per esportare il PDF è necessario almeno un file di input.", "Se necesita al menos un archivo de entrada para exportar PDF."));
        // The combined output excludes the table and trend outputs, so it can be given alone or
        // not at all.
        if (combined is not null && (table is not null || trend is not null))
            throw new ArgumentException(AppLanguage.T("Die kombinierte PDF-Ausgabe kann nicht mit getrennten PDF-Ausgaben verwendet werden.", "The combined PDF output cannot be used with separate PDF outputs.", "L'output PDF combinato non può essere usato con output PDF separati.", "La salida PDF combinada no se puede usar con salidas PDF separadas."));
        if (exit && table is null && trend is null && combined is null)
            throw new ArgumentException(AppLanguage.T("--exit-after-export erfordert mindestens eine PDF-Ausgabe.", "--exit-after-export requires at least one PDF output.", "--exit-after-export richiede almeno un output PDF.", "--exit-after-export requiere al menos una salida PDF."));

        // The null entries are dropped, which leaves only the output paths that were actually
        // given.
        var outputs = new[] { table, trend, combined }.Where(static path => path is not null).ToArray();
        // The comparison ignores case, so "C:\Out.pdf" and "c:\out.pdf" clash. Because of the
        // check above, only the table and trend paths can meet here.
        if (outputs.Distinct(StringComparer.OrdinalIgnoreCase).Count() != outputs.Length)
            throw new ArgumentException(AppLanguage.T("Die PDF-Ausgabepfade müssen verschieden sein.", "The PDF output paths must be different.", "I percorsi PDF devono essere diversi.", "Las rutas de salida PDF deben ser distintas."));
        // An output path matching any input, again ignoring case, is refused so an export cannot
        // overwrite its source.
        if (outputs.Any(path => inputs.Contains(path!, StringComparer.OrdinalIgnoreCase)))
            throw new ArgumentException(AppLanguage.T("Die importierte Datei darf nicht überschrieben werden.", "The imported file must not be overwritten.", "Il file importato non può essere sovrascritto.", "El archivo importado no se puede sobrescribir."));

        // Repeated inputs are silently merged, unlike repeated options, which throw. Distinct
        // keeps the first occurrence in argument order.
        return new StartupOptions(
            inputs.Distinct(StringComparer.OrdinalIgnoreCase).ToArray(),
            table,
            trend,
            exit,
            combined);
    }
}
