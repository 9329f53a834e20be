/*
 * Tests printing through a real print queue and the printer-related commands. The print test notes
 * the PDFs already in the output folder, polls for a new one until its text holds the end marker
 * or about a minute passes, and then checks the page size. The other tests cover an empty or
 * unknown printer name, the installed printer list and the printer preferences command.
 */
using CintaStudio.Models;

namespace CintaStudio.Tests;

public class PrintTests : AppTest
{
    // The CUPS queue that tests/run.sh adds; cups-pdf turns each job into a PDF.
    private const string Queue = "CintaPDF";

    [Fact]
    public void Print_WritesOnePdfOfTheLabelsSize()
    {
        // Files already in the folder are set aside so that only this job's PDF is read.
        var outDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        var before = Directory.Exists(outDir) ? Directory.GetFiles(outDir, "*.pdf").ToHashSet() : new();
        var vm = NewViewModel();
        vm.Printer.PrinterName = Queue;
        vm.Printer.PrinterDpi = 300;
        vm.Label.Lines.Add(new TextLineModel { Text = "Second" });

        vm.PrintCommand.Execute(null);

        Assert.Empty(Dialogs.Errors);
        string text = "";
        // Polls up to 120 times at half-second steps, about a minute, and reads the file again
        // each time since it may still be partly written.
        for (int i = 0; i < 120 && !text.Contains("%%EOF"); i++)
        {
            Thread.Sleep(500);
            var pdf = Directory.Exists(outDir)
                ? Directory.GetFiles(outDir, "*.pdf").FirstOrDefault(f => !before.Contains(f)) : null;
            if (pdf is not null) text = File.ReadAllText(pdf);
        }
        // 3 x 39 in is 216 x 2808 points.
        Assert.Contains("MediaBox [0 0 216 2808]", text);
    }

    [Theory]
    [InlineData("", "No Printer Selected: Please select a printer")]
    [InlineData("NoSuchQueue", "CintaStudio: Print error")]
    public void Print_WithoutAKnownPrinter_ShowsAMessage(string name, string message)
    {
        var vm = NewViewModel();
        vm.Printer.PrinterName = name;

        vm.PrintCommand.Execute(null);

        Assert.StartsWith(message, Assert.Single(Dialogs.Errors));
    }

    [Fact]
    public void InstalledPrinters_ListsTheQueue() => Assert.Contains(Queue, NewViewModel().InstalledPrinters);

    [Fact]
    public void PrinterPreferences_NeedAPrinter_AndReportAFailedStart()
    {
        var vm = NewViewModel();
        int raised = 0;
        vm.OpenPrinterPreferencesCommand.CanExecuteChanged += (_, _) => raised++;
        // A blank name turns the command off and raises CanExecuteChanged once.
        vm.Printer.PrinterName = " ";
        Assert.Equal(1, raised);
        Assert.False(vm.OpenPrinterPreferencesCommand.CanExecute(null));

        // A name with a quote would break out of rundll32's argument, so nothing is started.
        vm.Printer.PrinterName = "Cinta\"PDF";
        vm.OpenPrinterPreferencesCommand.Execute(null);
        Assert.Empty(Dialogs.Errors);

        // With a real queue the command can run, but starting the preferences fails on this
        // machine, so one error is shown.
        vm.Printer.PrinterName = Queue;
        Assert.True(vm.OpenPrinterPreferencesCommand.CanExecute(null));
        vm.OpenPrinterPreferencesCommand.Execute(null);

        Assert.StartsWith("CintaStudio: Could not open printer preferences", Assert.Single(Dialogs.Errors));
    }
}
