using System.Globalization;
using System.Runtime.CompilerServices;
using PdfSharp.Fonts;

// AppLanguage.Code and the cultures are process-wide, so tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProbeQualificationViewer;

internal static class TestSetup
{
    [ModuleInitializer]
    internal static void Initialize()
    {
        // PDFsharp's Core build finds no Arial under Linux; the resolver may only be set once,
        // before the first font is used.
        GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        AppLanguage.Code = "en";
    }

    internal static string TempFile(string extension) =>
        Path.Combine(Path.GetTempPath(), "pqv-" + Guid.NewGuid().ToString("N") + extension);

    /// <summary>Serves DejaVu Sans for every family the exporter asks for (test only).</summary>
    private sealed class DejaVuFontResolver : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) =>
            new(bold ? "DejaVuSans-Bold" : "DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Folder + faceName + ".ttf");
    }
}
