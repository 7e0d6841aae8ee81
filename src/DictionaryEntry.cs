namespace TelteNia;

/// <summary>
/// 词库条目 - DictionaryManager 保存到 dictionary.json 的一条翻译
/// </summary>
public class DictionaryEntry
{
    public string SourceText { get; set; } = "";
    public string TargetText { get; set; } = "";
    public string SourceLanguage { get; set; } = "";
    public string TargetLanguage { get; set; } = "";
    public DateTime CreatedTime { get; set; }
    public int UseCount { get; set; }
}
