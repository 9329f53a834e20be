/*
 * Prints a label by rendering it once to a bitmap sized for the printer's resolution and
 * stretching that bitmap over a single zero-margin page whose custom paper size matches the label.
 */
using System.Drawing;
using System.Drawing.Printing;
using CintaStudio.Models;


namespace CintaStudio.Services;

public class PrintService
{
    private readonly RenderService _renderer;
    public PrintService(RenderService renderer) => _renderer = renderer;

    public IReadOnlyList<string> GetInstalledPrinters()
    {
        var list = new List<string>();
        foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters) list.Add(p);
        return list;
    }

    public void Print(LabelModel label, PrinterSettingsModel settings)
    {
        if (string.IsNullOrWhiteSpace(settings.PrinterName))
            throw new InvalidOperationException("No printer selected.");

        float printerDpi = settings.PrinterDpi;
        // Pixel size is inches times DPI, truncated and kept at least 1, so a 2.0 by 1.0 inch
        // label at 300 DPI renders 600 by 300 pixels.
        int printW = Math.Max(1, (int)(label.LabelWidthIn * printerDpi));
        int printH = Math.Max(1, (int)(label.LabelHeightIn * printerDpi));
        // Font sizes are scaled against 96 DPI, so at 300 DPI the renderer receives a factor of
        // 3.125.
        float dpiScale = printerDpi / 96f;

        using var bmp = _renderer.CreateBitmap(label, printW, printH,
            applyRotation: true, fontScale: dpiScale, dpi: printerDpi);

        var doc = new PrintDocument
        {
            PrinterSettings = { PrinterName = settings.PrinterName }
        };

        // PaperSize takes hundredths of an inch, so a 2.0 inch width becomes 200.
        int wp = (int)(label.LabelWidthIn * 100), hp = (int)(label.LabelHeightIn * 100);
        doc.DefaultPageSettings.PaperSize = new PaperSize("Custom", wp, hp);
        doc.DefaultPageSettings.Margins   = new Margins(0, 0, 0, 0);
        doc.DefaultPageSettings.Landscape = false;

        // The handler draws the bitmap over the full page bounds and reports no further pages, so
        // exactly one page prints. The bitmap stays alive until doc.Print returns because its
        // using declaration spans the whole method.
        doc.PrintPage += (_, e) =>
        {
            if (e.Graphics is not null)
                e.Graphics.DrawImage(bmp, e.PageBounds.X, e.PageBounds.Y, e.PageBounds.Width, e.PageBounds.Height);
            e.HasMorePages = false;
        };

        doc.Print();
    }
}
