/*
 * Implements file open and save pickers and error dialogs for a WinUI 3 desktop window. Pickers
 * must be tied to the window handle through InitializeWithWindow before use, and ContentDialog
 * needs the XamlRoot, which is why both are captured at construction. Filters arrive as pairs of a
 * label and a list such as "*.png;*.jpg" and are converted into the dot-prefixed extensions the
 * pickers accept. If setting up or showing a picker throws, the message is shown in an error
 * dialog and null is returned, the same result as a cancel.
 */
using Windows.Storage;
using Windows.Storage.Pickers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinRT.Interop;

namespace CintaStudio.Services
{
    /// <summary>
    /// Native dialog implementations using WinUI 3 Pickers (Windows.Storage.Pickers)
    /// and ContentDialog.
    /// </summary>
    public class WinUIDialogService : IDialogService
    {
        private readonly IntPtr _hwnd;
        private readonly XamlRoot _xamlRoot;

        /// <param name="hwnd">HWND of the main window — required for WinUI 3 pickers.</param>
        /// <param name="xamlRoot">XamlRoot of the root element — required for ContentDialog.</param>
        public WinUIDialogService(IntPtr hwnd, XamlRoot xamlRoot)
        {
            _hwnd     = hwnd;
            _xamlRoot = xamlRoot;
        }

        public async Task<string?> OpenFileAsync(string title,
            params (string Label, string Extensions)[] filters)
        {
            try
            {
                var picker = new FileOpenPicker();
                InitializeWithWindow.Initialize(picker, _hwnd);
                picker.SuggestedStartLocation = PickerLocationId.Desktop;

                // A "*" or "*.*" entry in any filter makes the picker show all files.
                bool isAllFiles = filters
                    .SelectMany(f => f.Extensions.Split(';'))
                    .Any(e => e.Trim() is "*" or "*.*");

                if (isAllFiles)
                {
                    picker.FileTypeFilter.Add("*");
                }
                else
                {
                    foreach (var filter in filters)
                        foreach (var raw in filter.Extensions.Split(';'))
                        {
                            // "*.png" becomes ".png"; entries that still lack a leading dot, such
                            // as "png", are dropped.
                            var ext = raw.Trim().TrimStart('*');
                            if (ext.StartsWith('.'))
                                picker.FileTypeFilter.Add(ext);
                        }

                    // The open picker needs at least one type filter, so it falls back to all
                    // files when every entry was dropped.
                    if (picker.FileTypeFilter.Count == 0)
                        picker.FileTypeFilter.Add("*");
                }

                // Null when the user cancels.
                var file = await picker.PickSingleFileAsync();
                return file?.Path;
            }
            catch (Exception ex)
            {
                await ShowErrorAsync($"Could not open file picker:\n{ex.Message}");
                return null;
            }
        }

        public async Task<string?> SaveFileAsync(string title, string defaultExtension,
            params (string Label, string Extensions)[] filters)
        {
            try
            {
                var picker = new FileSavePicker();
                InitializeWithWindow.Initialize(picker, _hwnd);
                picker.SuggestedStartLocation = PickerLocationId.Desktop;
                picker.SuggestedFileName      = "preset";

                // DefaultFileExtension must be set before adding FileTypeChoices
                picker.DefaultFileExtension = defaultExtension;

                foreach (var (label, extensions) in filters)
                {
                    var exts = extensions.Split(';')
                        .Select(p => p.Trim().TrimStart('*'))
                        .Where(p => p.StartsWith('.'))
                        .ToList();
                    // A choice needs at least one extension, so labels with none are skipped; a
                    // repeated label throws from Add and ends in the catch below.
                    if (exts.Count > 0)
                        picker.FileTypeChoices.Add(label, exts);
                }

                var file = await picker.PickSaveFileAsync();
                return file?.Path;
            }
            catch (Exception ex)
            {
                await ShowErrorAsync($"Could not open save dialog:\n{ex.Message}");
                return null;
            }
        }

        public async Task ShowErrorAsync(string message, string title = "CintaStudio")
        {
            var dialog = new ContentDialog
            {
                Title             = title,
                Content           = message,
                CloseButtonText   = "OK",
                XamlRoot          = _xamlRoot
            };
            // Completes when the user closes the dialog.
            await dialog.ShowAsync();
        }
    }
}
