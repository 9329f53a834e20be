/*
 * Tests the settings file. The label and printer saved by one view model must come back in the
 * next, and a broken file must give the defaults. Window geometry is saved and loaded beside the
 * label. Each test keeps its settings in its own temp folder, which AppTest sets.
 */
using CintaStudio.Models;
using CintaStudio.Services;
using static CintaStudio.Services.SettingsService;

namespace CintaStudio.Tests;

public class SettingsTests : AppTest
{
    [Fact]
    public void Settings_SavedLabelAndPrinter_ComeBackInANewViewModel()
    {
        var vm = NewViewModel();
        vm.AddLineCommand.Execute(null);
        vm.Label.Lines[1].Italic = true;
        vm.Label.LabelHeightIn = 20;
        vm.Label.LogoPosition = LogoPosition.Right;
        vm.Printer.PrinterName = "Ribbon";
        vm.Printer.PrinterDpi = 600;
        vm.SaveSettings();

        var again = NewViewModel();
        Assert.Equal(new[] { "Line 1", "Line 2" }, again.Label.Lines.Select(l => l.Text));
        Assert.True(again.Label.Lines[1].Italic);
        Assert.Equal((20.0, LogoPosition.Right), (again.Label.LabelHeightIn, again.Label.LogoPosition));
        Assert.Equal(("Ribbon", 600), (again.Printer.PrinterName, again.Printer.PrinterDpi));
    }

    [Fact]
    public void Settings_ABrokenFileLoadsTheDefaults()
    {
        // The file sits in a CintaStudio folder under XDG_CONFIG_HOME, which AppTest points at
        // this test's temp folder.
        Directory.CreateDirectory(Path.Combine(Temp, "CintaStudio"));
        File.WriteAllText(Path.Combine(Temp, "CintaStudio", "settings.json"), "{ broken");

        var vm = NewViewModel();

        Assert.Equal("Line 1", Assert.Single(vm.Label.Lines).Text);
        Assert.Equal((3.0, 39.0, 203), (vm.Label.LabelWidthIn, vm.Label.LabelHeightIn, vm.Printer.PrinterDpi));
    }

    [Fact]
    public void WindowGeometry_ComesBack_BesideTheLabel()
    {
        var settings = new SettingsService();
        // Before anything is saved, the load reports false and left is NaN.
        Assert.False(settings.TryLoadWindowGeometry(out var left, out _, out _, out _, out _, out _));
        Assert.True(double.IsNaN(left));

        settings.SaveWindowGeometry(10, 20, 800, 600, SavedWindowState.Maximized, 300);
        // The label is saved after the geometry, and the geometry must survive it: both are read
        // back below.
        NewViewModel().SaveSettings();

        Assert.True(settings.TryLoadWindowGeometry(out left, out var top, out var width, out var height,
            out var state, out var side));
        Assert.Equal((10.0, 20.0, 800.0, 600.0, SavedWindowState.Maximized, 300.0), (left, top, width, height, state, side));
        Assert.True(settings.TryLoad(out _, out _));
    }

    [Fact]
    public void WindowGeometry_SizesOfFiftyOrLessLoadAsTheDefaults()
    {
        var settings = new SettingsService();
        // Width, height and side width of 50 or less are each replaced, by 960, 620 and 280.
        settings.SaveWindowGeometry(0, 0, 50, 10, SavedWindowState.Normal, 50);

        settings.TryLoadWindowGeometry(out _, out _, out var width, out var height, out _, out var side);

        Assert.Equal((960.0, 620.0, 280.0), (width, height, side));
    }
}
