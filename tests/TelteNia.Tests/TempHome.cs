using Xunit;

namespace TelteNia.Tests;

/// <summary>
/// Points XDG_CONFIG_HOME (ApplicationData) and XDG_DATA_HOME (LocalApplicationData) at a fresh
/// temp folder, so settings.json and dictionary.json never touch the real user folders.
/// </summary>
[Collection("user folders")]
public abstract class TempHome : IDisposable
{
    private readonly List<string> folders = [];

    protected TempHome() => UseNewHome();

    protected string Home { get; private set; } = "";

    protected void UseNewHome()
    {
        Home = Directory.CreateTempSubdirectory("telte-nia-").FullName;
        folders.Add(Home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
    }

    public void Dispose()
    {
        foreach (var folder in folders)
            Directory.Delete(folder, true);
    }
}

[CollectionDefinition("user folders", DisableParallelization = true)]
public class UserFoldersCollection;
