using System.Collections.Specialized;
using CintaStudio.Models;
using CintaStudio.Services;
using CintaStudio.ViewModels;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics;
using WinRT.Interop;

namespace CintaStudio;

public sealed partial class MainWindow : Window
{
    private readonly RenderService _renderer = new();
    private readonly SettingsService _settings = new();

    public MainViewModel? ViewModel { get; private set; }

    public MainWindow()
    {
        InitializeComponent();

        // The outputs hold the defaults when nothing is saved; NaN left and top mean no saved
        // position, and Windows places the window.
        _settings.TryLoadWindowGeometry(out var left, out var top, out var width, out var height,
            out var state, out var sidePanelWidth);
        if (double.IsNaN(left) || double.IsNaN(top))
            AppWindow.Resize(new SizeInt32((int)width, (int)height));
        else
            AppWindow.MoveAndResize(new RectInt32((int)left, (int)top, (int)width, (int)height));
        if (state == SettingsService.SavedWindowState.Maximized && AppWindow.Presenter is OverlappedPresenter presenter)
            presenter.Maximize();
        SidePanelColumn.Width = new GridLength(sidePanelWidth);

        AppWindow.Closing += AppWindow_Closing;
    }

    private void Root_Loaded(object sender, RoutedEventArgs e)
    {
        // ContentDialog needs the XamlRoot, which the content has only once it is loaded.
        ViewModel = new MainViewModel(new WinUIDialogService(WindowNative.GetWindowHandle(this), Root.XamlRoot));
        ViewModel.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == nameof(MainViewModel.Label)) Watch(ViewModel.Label);
        };
        Watch(ViewModel.Label);
        ReadPrinters();
        Bindings.Update();
    }

    private void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        ViewModel?.SaveSettings();
        var maximized = sender.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Maximized };
        _settings.SaveWindowGeometry(sender.Position.X, sender.Position.Y, sender.Size.Width, sender.Size.Height,
            maximized ? SettingsService.SavedWindowState.Maximized : SettingsService.SavedWindowState.Normal,
            SidePanelColumn.ActualWidth);
    }

    // ==================== PREVIEW ====================

    /// <summary>Draws the preview again on any change of the label, its lines or one line.</summary>
    private void Watch(LabelModel label)
    {
        label.PropertyChanged += Redraw;
        label.Lines.CollectionChanged += (_, args) =>
        {
            foreach (TextLineModel line in args.NewItems ?? Array.Empty<TextLineModel>())
                line.PropertyChanged += Redraw;
            Redraw(label, args);
        };
        foreach (var line in label.Lines) line.PropertyChanged += Redraw;
        Redraw(label, EventArgs.Empty);
    }

    private async void Redraw(object? sender, EventArgs e)
    {
        var label = ViewModel!.Label;
        // Laid out as the print lays the label out before the printer turns it: when rotated,
        // the long side runs across.
        double across = label.RotateVertical ? label.LabelHeightIn : label.LabelWidthIn;
        double down = label.RotateVertical ? label.LabelWidthIn : label.LabelHeightIn;
        try
        {
            using var bitmap = _renderer.CreateBitmap(label, Math.Max(1, (int)(across * 96)), Math.Max(1, (int)(down * 96)));
            using var png = new MemoryStream();
            bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            var source = new BitmapImage();
            await source.SetSourceAsync(png.AsRandomAccessStream());
            Preview.Source = source;
        }
        // A value still being typed (an empty number box is NaN) may not draw; the last preview stays.
        catch { }
    }

    // ==================== SIDE PANEL ====================

    /// <summary>
    /// Reads the printers again, so printers added while the app runs appear. A new list clears
    /// the selection, so the chosen printer is put back.
    /// </summary>
    private void ReadPrinters(object? sender = null, object? e = null)
    {
        var name = ViewModel!.Printer.PrinterName;
        PrinterBox.ItemsSource = ViewModel.InstalledPrinters;
        PrinterBox.SelectedItem = name;
    }

    private object BoxDpi(int dpi) => dpi;

    private void SetDpi(object item)
    {
        if (item is int dpi) ViewModel!.Printer.PrinterDpi = dpi;
    }

    /// <summary>The list only suggests: any whole number typed is taken as the DPI.</summary>
    private void Dpi_TextSubmitted(ComboBox sender, ComboBoxTextSubmittedEventArgs args)
    {
        if (int.TryParse(args.Text, out var dpi)) ViewModel!.Printer.PrinterDpi = dpi;
        args.Handled = true;
    }

    private int PositionIndex(LogoPosition position) => (int)position;

    private void SetLogoPosition(int index)
    {
        if (index >= 0) ViewModel!.Label.LogoPosition = (LogoPosition)index;
    }

    private void Splitter_PointerPressed(object sender, PointerRoutedEventArgs e) => Splitter.CapturePointer(e.Pointer);

    private void Splitter_PointerMoved(object sender, PointerRoutedEventArgs e)
    {
        if (Splitter.PointerCaptures?.Count > 0)
            SidePanelColumn.Width = new GridLength(Math.Max(120, e.GetCurrentPoint(Root).Position.X));
    }

    private void Splitter_PointerReleased(object sender, PointerRoutedEventArgs e) => Splitter.ReleasePointerCapture(e.Pointer);
}
