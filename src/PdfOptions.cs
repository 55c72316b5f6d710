namespace ProbeQualificationViewer;

/// <summary>How the PDF table splits its rows into sections, each starting on a new page.</summary>
internal enum PdfGrouping
{
    None,
    ProbeName,
    QualificationDate
}

/// <summary>How a cell whose threshold is exceeded is marked in the PDF table.</summary>
internal enum PdfFormHighlight
{
    None,
    Red,
    Underline
}
