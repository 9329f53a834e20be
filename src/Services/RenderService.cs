/*
 * Draws a label onto a GDI+ surface in pixel units. It fills the surface white and can rotate the
 * coordinate system by 90°. It then places the logo on one or both sides and splits the remaining
 * area into equal rows, one per text line. Each line is centred in its row and shrunk when it is
 * wider than the text area. CreateBitmap runs Render on a new DPI-stamped bitmap, and
 * TryCreateFont supplies fonts with an Arial fallback.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using CintaStudio.Models;

namespace CintaStudio.Services
{
    /// <summary>
    /// Renders a LabelModel to a System.Drawing.Graphics surface.
    /// Uses GraphicsUnit.Pixel everywhere.
    /// </summary>
    public class RenderService
    {
        // ==================== RENDER ====================

        /// <summary>
        /// Draws the label onto <paramref name="g"/> at the given pixel dimensions.
        /// </summary>
        /// <param name="fontScale">
        /// Compensates for the planner-vs-physical width difference so text
        /// fills the label body at print time the same way it looks in the planner.
        /// </param>
        public void Render(Graphics g, LabelModel label, float width, float height,
                           bool applyRotation = false, float fontScale = 1f, float dpi = 96f)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // Coordinates already in device pixels, no DPI conversion
            g.PageUnit = GraphicsUnit.Pixel;

            // White background
            g.FillRectangle(Brushes.White, 0f, 0f, width, height);

            // Rotation: translate to right edge, rotate CW 90°
            if (applyRotation && label.RotateVertical)
            {
                // Translate then rotate maps a point (x, y) to (width − y, x), so after the swap
                // below a 100×400 bitmap is laid out as a 400-wide, 100-tall drawing space.
                g.TranslateTransform(width, 0f);
                g.RotateTransform(90f);
                (width, height) = (height, width);
            }

            // ---- Logo ----
            float logoWidth = 0f, logoHeight = 0f;
            // Stays null when the path is blank, the file is missing or loading throws, so the
            // text then gets the full area.
            Image? logo = null;

            if (!string.IsNullOrWhiteSpace(label.LogoPath) && File.Exists(label.LogoPath))
            {
                try
                {
                    logo = Image.FromFile(label.LogoPath);
                    // The logo height is the smaller side times the percentage, e.g. 400×100 at
                    // 35% gives 35 px; a 2:1 image is then 70 px wide.
                    float side = Math.Min(width, height) * (float)(label.LogoSizePercent / 100.0);
                    float aspect = (float)logo.Width / logo.Height;
                    logoHeight = side;
                    logoWidth = side * aspect;
                }
                catch { logo = null; }
            }

            // Only the horizontal extent of the text area is changed by the logo code; top and
            // height stay the whole surface.
            float textAreaLeft = 0f, textAreaTop = 0f;
            float textAreaWidth = width, textAreaHeight = height;

            if (logo is not null)
            {
                // Logos are centred vertically; a LogoPosition value not listed here draws nothing
                // and keeps the full text area even though the image was loaded.
                switch (label.LogoPosition)
                {
                    case LogoPosition.Left:
                        g.DrawImage(logo, 0f, (height - logoHeight) / 2f, logoWidth, logoHeight);
                        textAreaLeft = logoWidth;
                        textAreaWidth = width - textAreaLeft;
                        break;
                    case LogoPosition.Right:
                        g.DrawImage(logo, width - logoWidth, (height - logoHeight) / 2f, logoWidth, logoHeight);
                        textAreaWidth = width - logoWidth;
                        break;
                    case LogoPosition.Both:
                        g.DrawImage(logo, 0f, (height - logoHeight) / 2f, logoWidth, logoHeight);
                        g.DrawImage(logo, width - logoWidth, (height - logoHeight) / 2f, logoWidth, logoHeight);
                        textAreaLeft = logoWidth;
                        // With a 400 px surface and 70 px logos, the text runs from x = 70 to 330
                        // (260 wide); if the logos take more than the width, this goes to zero or
                        // below and auto-shrink is skipped.
                        textAreaWidth = width - 2f * logoWidth;
                        break;
                }
            }

            // ---- Text lines ----
            int lineCount = label.Lines.Count;
            // Rows share the text height equally, e.g. height 100, 2 lines, spacing 1.5 gives 50 →
            // 75 px rows, 150 total and textTop −25, so the block overflows evenly above and
            // below; with no lines the loop simply does not run.
            float baseRowH  = lineCount > 0 ? textAreaHeight / lineCount : textAreaHeight;
            float rowHeight = baseRowH * (float)label.LineSpacing;
            float totalTextHeight = rowHeight * lineCount;
            float textTop = textAreaTop + (textAreaHeight - totalTextHeight) / 2f;

            for (int i = 0; i < lineCount; i++)
            {
                TextLineModel tl = label.Lines[i];
                // An empty line still owns its row, so the lines after it keep their positions.
                if (string.IsNullOrEmpty(tl.Text)) continue;

                FontStyle style = FontStyle.Regular;
                if (tl.Bold)   style |= FontStyle.Bold;
                if (tl.Italic) style |= FontStyle.Italic;

                // Font size in physical pixels, scaled for the preview-vs-print width ratio
                float sizePx = (float)tl.FontSize * fontScale;

                // A null font means neither the family nor Arial could be created, and the line is
                // skipped.
                using var font = TryCreateFont(tl.FontFamily, sizePx, style);
                if (font is null) continue;

                SizeF textSize = g.MeasureString(tl.Text, font, PointF.Empty, StringFormat.GenericTypographic);

                // Auto-shrink if text is wider than the text area
                if (textAreaWidth > 0 && textSize.Width > textAreaWidth)
                {
                    // The scale is the width ratio, e.g. 500 px of text in a 250 px area halves
                    // the font size; the text is measured again so centring uses the smaller
                    // font's real size.
                    float shrink = textAreaWidth / textSize.Width;
                    using var smaller = TryCreateFont(tl.FontFamily, sizePx * shrink, style);
                    if (smaller is null) continue;

                    textSize = g.MeasureString(tl.Text, smaller, PointF.Empty, StringFormat.GenericTypographic);
                    float x = textAreaLeft + (textAreaWidth - textSize.Width) / 2f;
                    // Centres the text vertically within row i, offset from the block's top.
                    float y = textTop + i * rowHeight + (rowHeight - textSize.Height) / 2f;
                    g.DrawString(tl.Text, smaller, Brushes.Black, x, y, StringFormat.GenericTypographic);
                }
                else
                {
                    float x = textAreaLeft + (textAreaWidth - textSize.Width) / 2f;
                    float y = textTop + i * rowHeight + (rowHeight - textSize.Height) / 2f;
                    g.DrawString(tl.Text, font, Brushes.Black, x, y, StringFormat.GenericTypographic);
                }
            }

            // Image.FromFile keeps the file locked until the image is disposed, so it is released
            // as soon as drawing is done.
            logo?.Dispose();
        }

        // ==================== BITMAP ====================

        /// <summary>Creates a DPI-stamped 32bpp ARGB bitmap showing what will be printed.</summary>
        public Bitmap CreateBitmap(LabelModel label, int width, int height,
                                   bool applyRotation = false, float fontScale = 1f,
                                   float dpi = 96f)
        {
            // The caller owns and must dispose the returned bitmap; the Graphics is disposed when
            // the method returns.
            var bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            // Stamp the DPI so WinUI 3 computes the correct display size
            bmp.SetResolution(dpi, dpi);
            using var g = Graphics.FromImage(bmp);
            Render(g, label, width, height, applyRotation, fontScale, dpi);
            return bmp;
        }

        // ==================== HELPERS ====================

        private static Font? TryCreateFont(string family, float sizePx, FontStyle style)
        {
            // The Font constructor rejects sizes of zero or below, so tiny or negative scaled
            // sizes are raised to 1 px.
            sizePx = Math.Max(sizePx, 1f);
            try   { return new Font(family, sizePx, style, GraphicsUnit.Pixel); }
            catch { /* font family not installed — try Arial */ }
            // Arial is the fallback when the requested family fails; null tells Render to skip the
            // line.
            try   { return new Font("Arial", sizePx, style, GraphicsUnit.Pixel); }
            catch { return null; }
        }
    }
}
