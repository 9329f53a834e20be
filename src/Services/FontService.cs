/*
 * Lists installed font family names sorted case-insensitively, building the list once and
 * returning the cached list on later calls.
 */
using System.Drawing;

namespace CintaStudio.Services;

public class FontService
{
    private List<string>? _cache;

    public IReadOnlyList<string> GetSystemFonts()
    {
        if (_cache is not null) return _cache;
        _cache = System.Drawing.FontFamily.Families.Select(f => f.Name)
                     .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        return _cache;
    }
}
