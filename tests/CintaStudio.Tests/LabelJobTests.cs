/*
 * Tests the view model's label commands: adding and removing lines, picking and clearing the logo,
 * saving and opening presets, and the system font list. Each test drives commands on a new view
 * model whose file pickers are answered by the shared dialog double. Setting NextPath before a
 * command gives the path the user picks, and null gives a cancel. Errors the view model shows are
 * read back from the double's list.
 */
using CintaStudio.Models;

namespace CintaStudio.Tests;

public class LabelJobTests : AppTest
{
    [Fact]
    public void Lines_StayBetweenOneAndTwo()
    {
        var vm = NewViewModel();
        // Counts Add line's CanExecuteChanged; the add that reaches two lines must raise it
        // exactly once.
        int raised = 0;
        vm.AddLineCommand.CanExecuteChanged += (_, _) => raised++;
        // A new view model starts with one line, so Remove line cannot run.
        Assert.False(vm.RemoveLineCommand.CanExecute(null));

        vm.AddLineCommand.Execute(null);
        var added = vm.Label.Lines[1];
        // The added line is named by its position and takes the Arial 24 defaults.
        Assert.Equal(("Line 2", "Arial", 24.0), (added.Text, added.FontFamily, added.FontSize));
        Assert.False(vm.AddLineCommand.CanExecute(null));
        Assert.True(vm.RemoveLineCommand.CanExecute(null));
        Assert.Equal(1, raised);

        // Removing the selected line lets the editor let go of it.
        vm.SelectedLineIndex = 1;
        // Collects every property name raised during the removal, to check that the editor is told
        // SelectedLine changed.
        var changed = new List<string?>();
        vm.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        vm.RemoveLineCommand.Execute(null);
        Assert.Contains(nameof(vm.SelectedLine), changed);
        Assert.Null(vm.SelectedLine);
        // The second removal leaves the last line; at one line Remove is off and Add is on again.
        vm.RemoveLineCommand.Execute(null);
        Assert.Single(vm.Label.Lines);
        Assert.True(vm.AddLineCommand.CanExecute(null));
        Assert.False(vm.RemoveLineCommand.CanExecute(null));
    }

    [Fact]
    public void Logo_BrowseTakesThePickedFile_CancelKeepsIt_ClearClearsIt()
    {
        var vm = NewViewModel();
        // The picker answers with this path, and it becomes the label's logo path.
        Dialogs.NextPath = "/tmp/logo.png";
        vm.BrowseLogoCommand.Execute(null);
        Assert.Equal("/tmp/logo.png", vm.Label.LogoPath);

        // A null answer is a cancelled picker, so the earlier logo stays.
        Dialogs.NextPath = null;
        vm.BrowseLogoCommand.Execute(null);
        Assert.Equal("/tmp/logo.png", vm.Label.LogoPath);

        vm.ClearLogoCommand.Execute(null);
        Assert.Null(vm.Label.LogoPath);
    }

    [Fact]
    public void Preset_SaveNewOpen_BringsTheLabelBack()
    {
        var vm = NewViewModel();
        vm.AddLineCommand.Execute(null);
        var second = vm.Label.Lines[1];
        // Every font field is moved off its default so the round trip shows each one is saved.
        second.FontFamily = "DejaVu Serif"; second.FontSize = 31; second.Bold = true; second.Italic = true;
        vm.Label.LogoPath = "/tmp/logo.png";
        vm.Label.LogoPosition = LogoPosition.Both;
        vm.Label.LogoSizePercent = 50;
        vm.Label.LineSpacing = 1.5;
        vm.Label.LabelWidthIn = 2;
        vm.Label.RotateVertical = false;
        // The save picker answers with a file in this test's own temp folder.
        Dialogs.NextPath = Path.Combine(Temp, "ribbon.cinta");
        vm.SaveCommand.Execute(null);
        Assert.True(File.Exists(Dialogs.NextPath));

        // New drops to one line: the editor follows it, and Add line can run again.
        int raised = 0;
        // Counted from here: New should raise it once and Open once more.
        vm.AddLineCommand.CanExecuteChanged += (_, _) => raised++;
        // The second line is selected first, so New has to move the selection off a line it
        // removes.
        vm.SelectedLineIndex = 1;
        vm.NewCommand.Execute(null);
        Assert.Equal("Line 1", Assert.Single(vm.Label.Lines).Text);
        Assert.Null(vm.Label.LogoPath);
        Assert.Same(vm.Label.Lines[0], vm.SelectedLine);
        Assert.Equal(1, raised);

        // Open reuses NextPath, the file just saved, so the label is read back from disk.
        vm.OpenCommand.Execute(null);
        Assert.Empty(Dialogs.Errors);
        Assert.Equal(2, raised);
        var l = vm.Label;
        Assert.Equal(new[] { "Line 1", "Line 2" }, l.Lines.Select(x => x.Text));
        var back = l.Lines[1];
        Assert.Equal(("DejaVu Serif", 31.0, true, true), (back.FontFamily, back.FontSize, back.Bold, back.Italic));
        Assert.Equal(("/tmp/logo.png", LogoPosition.Both, 50.0, 1.5, 2.0, false),
            (l.LogoPath, l.LogoPosition, l.LogoSizePercent, l.LineSpacing, l.LabelWidthIn, l.RotateVertical));
        // After Open, the first line is selected again.
        Assert.Same(l.Lines[0], vm.SelectedLine);
    }

    /// <summary>
    /// Neither text gives a preset: one is not JSON, and the other parses to null.
    /// </summary>
    [Theory]
    [InlineData("{ not json")]
    [InlineData("null")]
    public void Preset_BrokenFile_ShowsAMessage(string text)
    {
        var vm = NewViewModel();
        var label = vm.Label;
        Dialogs.NextPath = Path.Combine(Temp, "broken.cinta");
        File.WriteAllText(Dialogs.NextPath, text);

        vm.OpenCommand.Execute(null);

        Assert.StartsWith("CintaStudio: Could not load preset", Assert.Single(Dialogs.Errors));
        // A failed load keeps the same label object.
        Assert.Same(label, vm.Label);
    }

    [Fact]
    public void Preset_SaveWhereWritingFails_ShowsAMessage()
    {
        var vm = NewViewModel();
        // The path is a folder, so writing the preset there fails and an error is shown.
        Dialogs.NextPath = Temp;

        vm.SaveCommand.Execute(null);

        Assert.StartsWith("CintaStudio: Could not save preset", Assert.Single(Dialogs.Errors));
    }

    [Fact]
    public void Preset_HandEdited_LoadsWithAnyCaseAndTheDefaultLogoSize()
    {
        var vm = NewViewModel();
        Dialogs.NextPath = Path.Combine(Temp, "hand.cinta");
        // Keys in camelCase and upper case with no logo size: names match without regard to case,
        // and the logo size falls back to 35 percent.
        File.WriteAllText(Dialogs.NextPath,
            """{ "lines": [ { "text": "Hi", "fontFamily": "Arial", "fontSize": 12 } ], "labelWidthIn": 1, "LINESPACING": 2 }""");

        vm.OpenCommand.Execute(null);

        Assert.Equal("Hi", Assert.Single(vm.Label.Lines).Text);
        Assert.Equal((1.0, 2.0, 35.0), (vm.Label.LabelWidthIn, vm.Label.LineSpacing, vm.Label.LogoSizePercent));
    }

    [Fact]
    public void SystemFonts_ListsTheMachinesFamiliesSorted()
    {
        var fonts = NewViewModel().SystemFonts;
        Assert.Contains("DejaVu Sans", fonts);
        // The list must be sorted without regard to case; DejaVu Sans must be installed on the
        // test machine.
        Assert.Equal(fonts.OrderBy(f => f, StringComparer.OrdinalIgnoreCase), fonts);
    }
}
