/*
 * Tests RenderService by drawing a label into bitmaps and measuring the box around its dark
 * pixels. Comparing those boxes checks the turn for print, how a logo moves the text, the
 * shrinking of over-wide text and where an empty line leaves its row.
 */
using System.Drawing;
using CintaStudio.Models;
using CintaStudio.Services;

namespace CintaStudio.Tests;

public class RenderTests : AppTest
{
    private readonly RenderService _renderer = new();
    // A 1 x 8 in label: its preview, long side across, is 768 x 96 px.
    private readonly LabelModel _label = new() { LabelWidthIn = 1, LabelHeightIn = 8 };

    public RenderTests() => _label.Lines.Add(new TextLineModel { Text = "Happy Birthday" });

    /// <summary>
    /// Scans every pixel for brightness under 0.5 and returns the smallest rectangle holding them,
    /// with right and bottom made exclusive by the +1, or Rectangle.Empty when no pixel is dark.
    /// </summary>
    private Rectangle DarkBounds(int width, int height, bool applyRotation = false)
    {
        using var bmp = _renderer.CreateBitmap(_label, width, height, applyRotation);
        int left = width, top = height, right = -1, bottom = -1;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                {
                    left = Math.Min(left, x); right = Math.Max(right, x);
                    top = Math.Min(top, y); bottom = Math.Max(bottom, y);
                }
        return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
    }

    /// <summary>
    /// A light grey logo stays above the 0.5 cut, so only the text's box is measured as it moves.
    /// </summary>
    private string LightLogo()
    {
        var path = Path.Combine(Temp, "logo.png");
        using var logo = new Bitmap(40, 40);
        using (var g = Graphics.FromImage(logo)) g.Clear(Color.LightGray);
        logo.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        return path;
    }

    [Fact]
    public void Preview_DrawsTheText_TurnedForPrint_AndMovedByALeftLogo()
    {
        var preview = DarkBounds(768, 96);
        Assert.False(preview.IsEmpty);

        // The print surface is the label upright; the preview turned onto it runs along its length.
        var print = DarkBounds(96, 768, applyRotation: true);
        // Turned a quarter, the print's height matches the preview's width and its width the
        // preview's height, within 2 px either way.
        Assert.InRange(print.Height, preview.Width - 2, preview.Width + 2);
        Assert.InRange(print.Width, preview.Height - 2, preview.Height + 2);

        _label.LogoPath = LightLogo();
        _label.LogoPosition = LogoPosition.Left;
        Assert.True(DarkBounds(768, 96).Left > preview.Left);
        _label.LogoPosition = LogoPosition.Right;
        Assert.True(DarkBounds(768, 96).Left < preview.Left);
    }

    [Fact]
    public void Render_ShrinksTextWiderThanTheLabel()
    {
        // Removes the line the constructor added after the label's first line.
        _label.Lines.RemoveAt(1);
        _label.Lines[0].FontSize = 60;
        int fullHeight = DarkBounds(768, 96).Height;

        // Sixty W's at size 60 cannot fit 768 px, so the text is scaled down until its height
        // falls below half.
        _label.Lines[0].Text = new string('W', 60);
        var shrunk = DarkBounds(768, 96);
        Assert.True(shrunk.Height < fullHeight / 2, $"{shrunk} against {fullHeight}");
    }

    [Fact]
    public void Render_AnEmptyLineKeepsItsRow()
    {
        _label.Lines[0].Text = "";
        // With the first line empty, the second line's ink starts at or below the middle of the 96
        // px height.
        Assert.True(DarkBounds(768, 96).Top >= 48);
    }
}
