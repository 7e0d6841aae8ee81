using System.IO;
using System.Text.Json;

namespace TelteNia;

/// <summary>
/// 程序设置 - 保存在 %AppData%\MibeTraTranslator\settings.json
/// </summary>
public class Settings
{
    public bool ClipboardMonitoring { get; set; }
    public bool WordSelectionTranslation { get; set; }
    public bool ScreenshotEnabled { get; set; }
    public bool DisableHotkeys { get; set; }
    public bool AutoAddToDictionary { get; set; }
    public bool StartMinimized { get; set; }
    public bool AlwaysOnTop { get; set; }
    public bool AutoStart { get; set; }
    public bool AutoTranslate { get; set; } = true;
    public bool EnableSoundEffects { get; set; }
    public bool AutoBackupDictionary { get; set; }
    public bool PreloadDictionary { get; set; }
    public bool ShowDictionaryCount { get; set; }
    public bool ShowTrayIcon { get; set; } = true;
    public bool MinimizeToTray { get; set; } = true;
    public bool DebugMode { get; set; }
    public bool LogTranslation { get; set; }
    public bool CheckUpdate { get; set; }

    public double WindowOpacity { get; set; } = 1.0;
    public double AutoTranslateDelay { get; set; } = 1.0;

    public string Language { get; set; } = "zh-CN";
    public string UserApiKey { get; set; } = "";
    public string ManualTranslateHotkey { get; set; } = "Ctrl+Enter";
    public string CopyResultHotkey { get; set; } = "Ctrl+Shift+C";
    public string AddToDictionaryHotkey { get; set; } = "Ctrl+D";
    public string ToggleTopMostHotkey { get; set; } = "Ctrl+T";
    public string ClearAllHotkey { get; set; } = "Ctrl+Delete";
    public string ToggleWindowHotkey { get; set; } = "Ctrl+Home";
    public string ScreenshotHotkey { get; set; } = "F1";

    // DeepSeek 聊天接口地址；没有界面，可在 settings.json 中改为本机的服务
    public string ApiEndpoint { get; set; } = "https://api.deepseek.com/chat/completions";

    private static string SettingsPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "MibeTraTranslator",
        "settings.json");

    public static void SaveSettings(Settings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
        File.WriteAllText(SettingsPath, JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
    }

    public static Settings LoadSettings()
    {
        try
        {
            // 文件不存在、内容为 null 或格式错误时使用默认设置
            return File.Exists(SettingsPath)
                ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(SettingsPath)) ?? new Settings()
                : new Settings();
        }
        catch (JsonException)
        {
            return new Settings();
        }
    }
}
