/*
 * Backs the main window by holding the label being edited and the printer settings, and by turning
 * commands into calls on the font, preset, settings, print and dialog services. The constructor
 * loads saved settings when present, snapshots the font list and wires each command, with
 * CanExecute rules that keep a label at one or two lines. Replacing Label or changing the line
 * count raises CanExecuteChanged on the line commands. File and print failures are caught and
 * shown through the dialog service instead of reaching the view.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using CintaStudio.Models;
using CintaStudio.Services;

namespace CintaStudio.ViewModels;

public class MainViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private readonly RenderService _renderer = new();
    private readonly PrintService _printSvc;
    private readonly FontService _fontSvc = new();
    private readonly PresetService _presetSvc = new();
    private readonly SettingsService _settingsSvc = new();
    private readonly IDialogService _dialogSvc;

    private LabelModel _label = new();
    private PrinterSettingsModel _printer = new();
    private int _selectedLineIndex = 0;

    public MainViewModel(IDialogService dialogSvc)
    {
        _dialogSvc = dialogSvc;
        // The print service shares this renderer instance.
        _printSvc = new PrintService(_renderer);

        // Saved label and printer settings replace the fresh defaults only when loading succeeds.
        if (_settingsSvc.TryLoad(out var savedLabel, out var savedPrinter))
        {
            _label = savedLabel;
            _printer = savedPrinter;
        }

        // Fonts are read once here, so fonts installed while the window is open do not appear.
        SystemFonts = new ObservableCollection<string>(_fontSvc.GetSystemFonts());

        // Add is enabled only below two lines and Remove only above one, so a label always keeps
        // one or two lines through these commands.
        AddLineCommand     = new RelayCommand(_ => AddLine(),     _ => Label.Lines.Count < 2);
        RemoveLineCommand  = new RelayCommand(_ => RemoveLine(),  _ => Label.Lines.Count > 1);
        BrowseLogoCommand  = new RelayCommand(async _ => await BrowseLogoAsync());
        ClearLogoCommand   = new RelayCommand(_ => Label.LogoPath = null);
        PrintCommand       = new RelayCommand(async _ => await PrintAsync());
        OpenPrinterPreferencesCommand = new RelayCommand(_ => OpenPrinterPreferences(), _ => !string.IsNullOrWhiteSpace(Printer.PrinterName));
        // Any property change on the printer settings makes the preferences command re-check,
        // since its CanExecute reads PrinterName.
        _printer.PropertyChanged += (_, _) => ((RelayCommand)OpenPrinterPreferencesCommand).RaiseCanExecuteChanged();
        NewCommand         = new RelayCommand(_ => NewLabel());
        SaveCommand        = new RelayCommand(async _ => await SavePresetAsync());
        OpenCommand        = new RelayCommand(async _ => await OpenPresetAsync());
    }

    public LabelModel Label
    {
        get => _label;
        private set
        {
            _label = value; OnPropertyChanged();
            // A new label may hold another number of lines, so the line commands look again.
            ((RelayCommand)AddLineCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveLineCommand).RaiseCanExecuteChanged();
        }
    }

    public PrinterSettingsModel Printer
    {
        get => _printer;
        set { _printer = value; OnPropertyChanged(); }
    }

    public int SelectedLineIndex
    {
        get => _selectedLineIndex;
        // SelectedLine is derived from the index, so both changes are announced.
        set { _selectedLineIndex = value; OnPropertyChanged(); OnPropertyChanged(nameof(SelectedLine)); }
    }

    /// <summary>
    /// An index outside the list yields null; for example, index 1 with a single line gives null.
    /// </summary>
    public TextLineModel? SelectedLine =>
        Label.Lines.Count > _selectedLineIndex && _selectedLineIndex >= 0
            ? Label.Lines[_selectedLineIndex] : null;

    public ObservableCollection<string> SystemFonts { get; }
    /// <summary>
    /// The printer list is queried again on every read.
    /// </summary>
    public IReadOnlyList<string> InstalledPrinters => _printSvc.GetInstalledPrinters();
    public Array LogoPositions => Enum.GetValues(typeof(LogoPosition));
    public IReadOnlyList<int> PrinterDpiOptions => PrinterSettingsModel.CommonDpiOptions;

    /// <summary>
    /// Persists the current label and printer settings through the settings service.
    /// </summary>
    public void SaveSettings() => _settingsSvc.Save(Label, Printer);

    public ICommand AddLineCommand { get; }
    public ICommand RemoveLineCommand { get; }
    public ICommand BrowseLogoCommand { get; }
    public ICommand ClearLogoCommand { get; }
    public ICommand PrintCommand { get; }
    public ICommand OpenPrinterPreferencesCommand { get; }
    public ICommand NewCommand { get; }
    public ICommand SaveCommand { get; }
    public ICommand OpenCommand { get; }

    private void AddLine()
    {
        Label.Lines.Add(new TextLineModel { Text = $"Line {Label.Lines.Count + 1}" });
        ((RelayCommand)AddLineCommand).RaiseCanExecuteChanged();
        ((RelayCommand)RemoveLineCommand).RaiseCanExecuteChanged();
    }

    private void RemoveLine()
    {
        // Only the last line is removed, and the check keeps at least one line even if the command
        // is invoked directly.
        if (Label.Lines.Count > 1) Label.Lines.RemoveAt(Label.Lines.Count - 1);
        // The selected index may now point past the end, so SelectedLine is re-announced and can
        // become null.
        OnPropertyChanged(nameof(SelectedLine));
        ((RelayCommand)AddLineCommand).RaiseCanExecuteChanged();
        ((RelayCommand)RemoveLineCommand).RaiseCanExecuteChanged();
    }

    private async Task BrowseLogoAsync()
    {
        var path = await _dialogSvc.OpenFileAsync("Select Logo Image",
            ("Transparent Images", "*.png;*.gif;*.tiff;*.tif;*.webp;*.ico"));
        // A cancelled dialog returns null and keeps the current logo.
        if (path != null) Label.LogoPath = path;
    }

    private async Task PrintAsync()
    {
        // A missing printer is reported here as a dialog rather than through the exception that
        // Print would throw.
        if (string.IsNullOrWhiteSpace(Printer.PrinterName))
        {
            await _dialogSvc.ShowErrorAsync("Please select a printer from the side panel before printing.", "No Printer Selected");
            return;
        }
        try   { _printSvc.Print(Label, Printer); }
        catch (Exception ex) { await _dialogSvc.ShowErrorAsync("Print error:\n" + ex.Message, "CintaStudio"); }
    }

    private void OpenPrinterPreferences()
    {
        // A name containing a double quote is refused because it would end the quoted /n argument
        // early.
        if (string.IsNullOrWhiteSpace(Printer.PrinterName) || Printer.PrinterName.Contains('"')) return;
        try
        {
            // Dispose releases the process handle without waiting for the preferences window to
            // close.
            Process.Start(new ProcessStartInfo
            {
                FileName  = "rundll32.exe",
                Arguments = "printui.dll,PrintUIEntry /p /n \"" + Printer.PrinterName + "\"",
                UseShellExecute = false,
            })?.Dispose();
        }
        catch (Exception ex)
        {
            // This method is synchronous, so the error dialog task is started and not awaited.
            _ = _dialogSvc.ShowErrorAsync("Could not open printer preferences:\n" + ex.Message, "CintaStudio");
        }
    }

    private void NewLabel()
    {
        // Replacing Label raises only its own change, so the index is reset to point the editor at
        // the new label's first line; the old index may lie past its one line.
        Label = new LabelModel();
        SelectedLineIndex = 0;
    }

    private async Task SavePresetAsync()
    {
        var path = await _dialogSvc.SaveFileAsync("Save Preset", ".cinta",
            ("CintaStudio Preset", "*.cinta"));
        // A cancelled dialog gives a null path and nothing is written.
        try   { if (path is not null) _presetSvc.Save(Label, path); }
        catch (Exception ex) { await _dialogSvc.ShowErrorAsync("Could not save preset:\n" + ex.Message, "CintaStudio"); }
    }

    private async Task OpenPresetAsync()
    {
        var path = await _dialogSvc.OpenFileAsync("Open Preset",
            ("CintaStudio Preset", "*.cinta"), ("All Files", "*.*"));
        if (path is null) return;
        // The index is reset so the editor points at the loaded label's first line.
        try   { Label = _presetSvc.Load(path); SelectedLineIndex = 0; }
        catch (Exception ex) { await _dialogSvc.ShowErrorAsync("Could not load preset:\n" + ex.Message, "CintaStudio"); }
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name when none is passed.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null) =>
        PropertyChanged?.Invoke(this, new(name));
}
