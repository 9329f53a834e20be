namespace CintaStudio.Services
{
    /// <summary>
    /// File pickers and error messages for the view model. Each picker returns null when the
    /// user cancels.
    /// </summary>
    public interface IDialogService
    {
        Task<string?> OpenFileAsync(string title, params (string Label, string Extensions)[] filters);

        Task<string?> SaveFileAsync(string title, string defaultExtension,
            params (string Label, string Extensions)[] filters);

        Task ShowErrorAsync(string message, string title = "CintaStudio");
    }
}
