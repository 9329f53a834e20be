using CintaStudio.Services;
using CintaStudio.ViewModels;

// The settings file lives under XDG_CONFIG_HOME, which each test points at a folder of its own,
// so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CintaStudio.Tests;

/// <summary>Answers the file pickers with NextPath and records each error message shown.</summary>
public class DialogDouble : IDialogService
{
    public string? NextPath;
    public readonly List<string> Errors = new();

    public Task<string?> OpenFileAsync(string title, params (string Label, string Extensions)[] filters)
        => Task.FromResult(NextPath);

    public Task<string?> SaveFileAsync(string title, string defaultExtension,
        params (string Label, string Extensions)[] filters)
        => Task.FromResult(NextPath);

    public Task ShowErrorAsync(string message, string title = "CintaStudio")
    {
        Errors.Add(title + ": " + message);
        return Task.CompletedTask;
    }
}

public abstract class AppTest
{
    protected readonly DialogDouble Dialogs = new();
    protected readonly string Temp = Directory.CreateTempSubdirectory("cinta").FullName;

    protected AppTest() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Temp);

    protected MainViewModel NewViewModel() => new(Dialogs);
}
