using System.ComponentModel;

namespace ProbeQualificationViewer;

/// <summary>
/// Identifies result fields whose DataGrid columns should be hidden until they have values.
/// </summary>
internal static class OptionalResultColumns
{
    /// <summary>
    /// Built once per process. Only Nullable&lt;T&gt; value-type properties count, so
    /// reference-type properties such as strings are never treated as optional.
    /// </summary>
    private static readonly HashSet<string> Names =
        TypeDescriptor.GetProperties(typeof(QualificationResult)).Cast<PropertyDescriptor>()
            .Where(property => Nullable.GetUnderlyingType(property.PropertyType) is not null)
            .Select(property => property.Name)
            .ToHashSet(StringComparer.Ordinal);

    /// <summary>
    /// Checks whether a <see cref="QualificationResult"/> property is nullable and therefore optional as a column.
    /// </summary>
    internal static bool IsOptionalResult(string propertyName) => Names.Contains(propertyName);

    /// <summary>
    /// Checks whether an optional result property currently contains data to display.
    /// </summary>
    internal static bool HasValue(QualificationResult result, string propertyName)
        => TypeDescriptor.GetProperties(typeof(QualificationResult))[propertyName]?.GetValue(result) is not null;
}
