/*
 * Checks that values stored by Settings.SaveSettings come back unchanged from LoadSettings, and
 * that an unparseable settings file yields the default values instead. TempHome points the user
 * folders at a fresh temp directory for each test.
 */
using Xunit;

namespace TelteNia.Tests;

public class SettingsTests : TempHome
{
    [Fact]
    public void SavedSettingsLoadBack()
    {
        var settings = new Settings
        {
            ClipboardMonitoring = true,
            ShowTrayIcon = false,
            WindowOpacity = 0.75,
            Language = "en-US",
            UserApiKey = "my key",
            ScreenshotHotkey = "Ctrl+F2",
            ApiEndpoint = "http://127.0.0.1:5005/chat/completions"
        };

        Settings.SaveSettings(settings);
        var loaded = Settings.LoadSettings();

        Assert.True(loaded.ClipboardMonitoring);
        Assert.False(loaded.ShowTrayIcon);
        // Exact equality works here because 0.75 is exactly representable as a double.
        Assert.Equal(0.75, loaded.WindowOpacity);
        Assert.Equal("en-US", loaded.Language);
        Assert.Equal("my key", loaded.UserApiKey);
        Assert.Equal("Ctrl+F2", loaded.ScreenshotHotkey);
        Assert.Equal("http://127.0.0.1:5005/chat/completions", loaded.ApiEndpoint);
    }

    [Fact]
    public void AMalformedFileGivesTheDefaults()
    {
        // The test expects LoadSettings to read this path beneath the temp home.
        var file = Path.Combine(Home, "MibeTraTranslator", "settings.json");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        // The JSON is cut off mid-object, so parsing it fails.
        File.WriteAllText(file, "{ \"Language\": ");

        var loaded = Settings.LoadSettings();

        Assert.Equal("zh-CN", loaded.Language);
        Assert.Equal(1.0, loaded.WindowOpacity);
        Assert.Equal("Ctrl+Home", loaded.ToggleWindowHotkey);
    }
}
