/*
 * Saves and loads a label as an indented JSON preset file. Save copies the model into private
 * records and serializes them, while Load reads the file, deserializes the records with
 * case-insensitive property names and builds a fresh LabelModel. Only the fields named in the
 * records are stored in a preset.
 */
using System.IO;
using System.Text.Json;
using CintaStudio.Models;

namespace CintaStudio.Services;

public class PresetService
{
    private static readonly JsonSerializerOptions _options = new() { WriteIndented = true, PropertyNameCaseInsensitive = true };

    private record TextLineDto(string Text, string FontFamily, double FontSize, bool Bold, bool Italic);
    /// <summary>
    /// A preset written without a logo size loads with 35 percent, because the deserializer uses
    /// the constructor parameter's default for a missing property.
    /// </summary>
    private record LabelDto(List<TextLineDto> Lines, double LabelWidthIn, double LabelHeightIn, bool RotateVertical,
        string? LogoPath, LogoPosition LogoPosition, double LineSpacing, double LogoSizePercent = 35.0);

    public void Save(LabelModel label, string filePath)
        => File.WriteAllText(filePath, JsonSerializer.Serialize(ToDto(label), _options));

    /// <summary>
    /// A file holding only the JSON literal null deserializes to null and is reported as invalid
    /// data, while malformed JSON throws from the deserializer itself.
    /// </summary>
    public LabelModel Load(string filePath)
        => FromDto(JsonSerializer.Deserialize<LabelDto>(File.ReadAllText(filePath), _options)
                   ?? throw new InvalidDataException("Invalid preset file."));

    private static LabelDto ToDto(LabelModel m) => new(
        m.Lines.Select(l => new TextLineDto(l.Text, l.FontFamily, l.FontSize, l.Bold, l.Italic)).ToList(),
        m.LabelWidthIn, m.LabelHeightIn, m.RotateVertical, m.LogoPath, m.LogoPosition, m.LineSpacing,
        m.LogoSizePercent);

    private static LabelModel FromDto(LabelDto dto)
    {
        var r = new LabelModel
        {
            LabelWidthIn = dto.LabelWidthIn, LabelHeightIn = dto.LabelHeightIn,
            RotateVertical = dto.RotateVertical, LogoPath = dto.LogoPath,
            LogoPosition = dto.LogoPosition, LineSpacing = dto.LineSpacing,
            LogoSizePercent = dto.LogoSizePercent,
        };
        // Clearing first makes the result hold exactly the preset's lines, whatever a new
        // LabelModel starts with.
        r.Lines.Clear();
        foreach (var l in dto.Lines)
            r.Lines.Add(new TextLineModel { Text=l.Text, FontFamily=l.FontFamily, FontSize=l.FontSize, Bold=l.Bold, Italic=l.Italic });
        return r;
    }
}
