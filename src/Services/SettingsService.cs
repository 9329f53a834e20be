/*
 * Persists label, printer and window settings in one indented JSON file under the user's
 * application-data folder. Every save reads the whole file, replaces only its own section and
 * writes the file back, so label saves and window saves keep each other's data. Loads rebuild
 * fresh model objects from DTOs and fall back to defaults. Exceptions are swallowed throughout:
 * saves then write nothing, and loads return false while their out parameters still hold usable
 * defaults.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using CintaStudio.Models;

namespace CintaStudio.Services
{
    public class SettingsService
    {
        /// <summary>
        /// Recomputed on every access; the folder is created on first write.
        /// </summary>
        private static string SettingsPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "CintaStudio", "settings.json");

        // ==================== LABEL ====================

        public void Save(LabelModel label, PrinterSettingsModel printer)
        {
            try
            {
                // If the file is missing or unreadable, this yields an empty container, and the
                // write then holds only the sections set here.
                var existing          = LoadAll();
                existing.Label        = LabelToDto(label);
                existing.Printer      = PrinterToDto(printer);
                WriteAll(existing);
            }
            catch { }
        }

        public bool TryLoad(out LabelModel label, out PrinterSettingsModel printer)
        {
            // Set before the try so callers get usable objects even when false is returned.
            label   = new LabelModel();
            printer = new PrinterSettingsModel();
            try
            {
                var dto = LoadAll();
                // Without a label section the load fails, even if a printer section exists.
                if (dto.Label is null) return false;
                label   = DtoToLabel(dto.Label);
                // The printer section is optional; when it is absent, a default printer model is
                // returned alongside the loaded label.
                printer = dto.Printer is not null ? DtoToPrinter(dto.Printer) : printer;
                return true;
            }
            catch { return false; }
        }

        // ==================== WINDOW ====================

        public void SaveWindowGeometry(double left, double top,
                                        double width, double height,
                                        SavedWindowState state,
                                        double sidePanelWidth)
        {
            try
            {
                var existing = LoadAll();
                existing.Window = new WindowDto
                {
                    Left           = left,
                    Top            = top,
                    Width          = width,
                    Height         = height,
                    State          = (int)state,
                    SidePanelWidth = sidePanelWidth
                };
                WriteAll(existing);
            }
            catch { }
        }

        /// <summary>
        /// Stored in JSON as its int value.
        /// </summary>
        public enum SavedWindowState { Normal = 0, Maximized = 2 }

        public bool TryLoadWindowGeometry(out double left, out double top,
                                           out double width, out double height,
                                           out SavedWindowState state,
                                           out double sidePanelWidth)
        {
            // NaN for left and top signals that no position is known; size and panel width start
            // at the built-in defaults.
            left = top = double.NaN;
            width = 960; height = 620;
            state = SavedWindowState.Normal;
            sidePanelWidth = 280;
            try
            {
                var dto = LoadAll().Window;
                if (dto is null) return false;
                left           = dto.Left   ?? double.NaN;
                top            = dto.Top    ?? double.NaN;
                // Widths and heights of 50 or less are treated as invalid, e.g. a saved width of
                // 30 comes back as 960.
                width          = dto.Width  > 50  ? dto.Width  : 960;
                height         = dto.Height > 50  ? dto.Height : 620;
                // Clamped to 0..2, so a stored 5 loads as Maximized and −1 as Normal.
                state          = (SavedWindowState)Math.Clamp(dto.State, 0, 2);
                sidePanelWidth = dto.SidePanelWidth > 50 ? dto.SidePanelWidth : 280;
                return true;
            }
            catch { return false; }
        }

        // ==================== IO ====================

        private static readonly JsonSerializerOptions _options = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        // Top-level container — each save only rewrites its own section.
        private class AppSettingsDto
        {
            /// <summary>
            /// Sections are nullable, and the WhenWritingNull option leaves absent ones out of the
            /// written JSON.
            /// </summary>
            public LabelDto?   Label   { get; set; }
            public PrinterDto? Printer { get; set; }
            public WindowDto?  Window  { get; set; }
        }

        /// <summary>
        /// Initializers supply the values used when a property is missing from the JSON.
        /// </summary>
        private class TextLineDto
        {
            public string Text       { get; set; } = "";
            public string FontFamily { get; set; } = "Arial";
            public double FontSize   { get; set; } = 24;
            public bool   Bold       { get; set; }
            public bool   Italic     { get; set; }
        }

        private class LabelDto
        {
            /// <summary>
            /// If the JSON has no Lines, the loaded label has no lines, because DtoToLabel clears
            /// the sample line.
            /// </summary>
            public List<TextLineDto> Lines          { get; set; } = new();
            public double            LabelWidthIn    { get; set; } = 3;
            public double            LabelHeightIn   { get; set; } = 39;
            public bool              RotateVertical  { get; set; } = true;
            public string?           LogoPath        { get; set; }
            /// <summary>
            /// With no enum converter in the options, System.Text.Json writes this as a number.
            /// </summary>
            public LogoPosition      LogoPosition    { get; set; }
            public double            LineSpacing     { get; set; } = 1.0;
            public double            LogoSizePercent { get; set; } = 35;
        }

        /// <summary>
        /// Only name and DPI are persisted; the paper sizes come back as the model's defaults.
        /// </summary>
        private class PrinterDto
        {
            public string PrinterName { get; set; } = "";
            public int    PrinterDpi  { get; set; } = 203;
        }

        private class WindowDto
        {
            public double? Left           { get; set; }
            public double? Top            { get; set; }
            public double  Width          { get; set; } = 960;
            public double  Height         { get; set; } = 620;
            public int     State          { get; set; }   // 0=Normal, 2=Maximized
            public double  SidePanelWidth { get; set; } = 280;
        }

        private AppSettingsDto LoadAll()
        {
            // A missing file is the normal first-run case, not an error.
            if (!File.Exists(SettingsPath)) return new AppSettingsDto();
            try
            {
                var json = File.ReadAllText(SettingsPath);
                // Deserialize returns null for a JSON null literal, which the ?? turns into an
                // empty container.
                return JsonSerializer.Deserialize<AppSettingsDto>(json, _options) ?? new AppSettingsDto();
            }
            catch { return new AppSettingsDto(); }
        }

        private void WriteAll(AppSettingsDto dto)
        {
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
            // The whole file is rewritten, including the sections read back unchanged by LoadAll.
            File.WriteAllText(SettingsPath, JsonSerializer.Serialize(dto, _options));
        }

        // ==================== CONVERSION ====================

        private static LabelDto LabelToDto(LabelModel m) => new()
        {
            Lines           = m.Lines.Select(l => new TextLineDto
            {
                Text = l.Text, FontFamily = l.FontFamily,
                FontSize = l.FontSize, Bold = l.Bold, Italic = l.Italic
            }).ToList(),
            LabelWidthIn    = m.LabelWidthIn,
            LabelHeightIn   = m.LabelHeightIn,
            RotateVertical  = m.RotateVertical,
            LogoPath        = m.LogoPath,
            LogoPosition    = m.LogoPosition,
            LineSpacing     = m.LineSpacing,
            LogoSizePercent = m.LogoSizePercent
        };

        private static LabelModel DtoToLabel(LabelDto dto)
        {
            // Assigning through the model setters reapplies their bounds, so an out-of-range
            // spacing or logo size in the file is corrected on load.
            var m = new LabelModel
            {
                LabelWidthIn    = dto.LabelWidthIn,
                LabelHeightIn   = dto.LabelHeightIn,
                RotateVertical  = dto.RotateVertical,
                LogoPath        = dto.LogoPath,
                LogoPosition    = dto.LogoPosition,
                LineSpacing     = dto.LineSpacing,
                LogoSizePercent = dto.LogoSizePercent,
            };
            // Removes the constructor's sample line so that only the saved lines remain.
            m.Lines.Clear();
            foreach (var l in dto.Lines)
                m.Lines.Add(new TextLineModel
                {
                    Text = l.Text, FontFamily = l.FontFamily,
                    FontSize = l.FontSize, Bold = l.Bold, Italic = l.Italic
                });
            return m;
        }

        private static PrinterDto PrinterToDto(PrinterSettingsModel p) => new()
        {
            PrinterName  = p.PrinterName,
            PrinterDpi   = p.PrinterDpi
        };

        private static PrinterSettingsModel DtoToPrinter(PrinterDto dto) => new()
        {
            PrinterName    = dto.PrinterName,
            PrinterDpi     = dto.PrinterDpi
        };
    }
}
