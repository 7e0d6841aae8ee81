/*
 * Keeps an in-memory list of translation entries, each keyed by source text plus a source and a
 * target language label, and mirrors it to dictionary.json under the local application data
 * folder. The constructor loads that file, seeds built-in word pairs when nothing was loaded, and
 * tops up a fixed set of greetings when they are absent. After that, every method that changes the
 * list rewrites the whole file through SaveDictionary, and so does a successful lookup, because it
 * bumps a use count. Lookups try an exact, case-insensitive match first and fall back to a
 * whole-word containment match for short inputs. Listing and search return new sorted lists, while
 * export and import move the same JSON format to and from caller-chosen paths, with import merging
 * through AddEntry.
 */
using System.IO;

namespace TelteNia;

/// <summary>
/// 词库管理器 - 管理翻译词库
/// </summary>
public class DictionaryManager
{
    /// <summary>
    /// Fixed at construction to LocalApplicationData/MibeTraTranslator/dictionary.json. Loading,
    /// saving and the .bak copy all derive from this path, while export and import use paths given
    /// by the caller instead.
    /// </summary>
    private readonly string dictionaryPath;
    /// <summary>
    /// The single working copy of the dictionary, and its order matters. Exact and partial lookups,
    /// the update check in AddEntry and the greeting top-up all take the first matching entry. When
    /// two entries share a key, the earlier one answers lookups and the later one shows up only in
    /// listings, search and statistics.
    /// </summary>
    private readonly List<DictionaryEntry> entries;
    // Set when dictionary.json could be neither read nor copied aside; nothing is then saved over it.
    private bool fileUnreadable;

    /// <summary>
    /// The three steps must run in this order. InitializeDefaultDictionary seeds only when the list
    /// is still empty after LoadDictionary, and UpdateExistingDictionary inspects whatever was
    /// loaded or seeded. On a first run the seed already holds "Good morning", so the top-up
    /// returns at once. On a loaded file lacking all four probe phrases, it appends the missing
    /// greetings and saves.
    /// </summary>
    public DictionaryManager()
    {
        // Path.Combine only builds the string. The folder itself is created later by
        // SaveDictionary, the first time anything is written.
        dictionaryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "MibeTraTranslator",
            "dictionary.json"
        );
        // Starts empty so that a missing or unreadable file leaves Count at zero, which is the
        // condition InitializeDefaultDictionary uses to decide whether to seed.
        entries = [];
        // Loading may set fileUnreadable. Seeding and the greeting top-up still fill the list in
        // memory afterwards, but none of their saves reach the disk.
        LoadDictionary();
        // 初始化默认词库数据
        InitializeDefaultDictionary();
        // 更新已存在的词库（添加缺失的词条）
        UpdateExistingDictionary();
    }

    /// <summary>
    /// 查找翻译 - 查找词库中是否存在匹配的翻译
    /// </summary>
    public string? FindTranslation(string sourceText, string sourceLanguage, string targetLanguage)
    {
        // Null, empty or whitespace-only input returns null without touching the list or the file.
        // Both the input and each stored text are trimmed before comparison, and case is ignored
        // for the text and for the language labels. So "  hello " from "英文" to "中文" finds the
        // seeded "Hello" entry.
        if (string.IsNullOrWhiteSpace(sourceText))
            return null;

        // 精确匹配（优先）
        var entry = entries.FirstOrDefault(e =>
            string.Equals(e.SourceText.Trim(), sourceText.Trim(), StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.SourceLanguage, sourceLanguage, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.TargetLanguage, targetLanguage, StringComparison.OrdinalIgnoreCase)
        );

        // The first entry in list order wins the exact pass. With the seed, an exact "Orange" from
        // 英文 to 中文 returns the colour entry, which is listed before the fruit entry. Likewise
        // "credit" returns the finance term rather than the education term listed later.
        if (entry != null)
        {
            // The counter grows only here and in the partial branch below. It drives the sort
            // order of GetAllEntries and SearchEntries and the total reported by GetStatistics.
            entry.UseCount++;
            // Every successful lookup rewrites the whole JSON file, so the new count survives a
            // restart. When fileUnreadable is set, the save returns at once and the count lives
            // only in memory. A failed write is swallowed inside SaveDictionary, so the
            // translation is returned either way.
            SaveDictionary();
            return entry.TargetText;
        }
        
        // 模糊匹配：如果输入文本包含词库中的词条
        if (sourceText.Length <= 50) // 只对较短的文本进行模糊匹配
        {
            // Partial matching returns the first entry in list order whose source text appears
            // inside the input as whole words, not inside another word ("Hi" is not found in
            // "This"), and not the longest or best one. With the seeded data, "Hi there" is
            // checked against entries in order, and any earlier short entry contained in the input
            // wins, so a short word can shadow a longer phrase that also fits.
            var fuzzyEntry = entries.FirstOrDefault(e =>
                sourceText.Trim().Contains(e.SourceText.Trim(), StringComparison.OrdinalIgnoreCase) &&
                System.Text.RegularExpressions.Regex.IsMatch(sourceText, $@"(?<![\p{{L}}\p{{N}}]){System.Text.RegularExpressions.Regex.Escape(e.SourceText.Trim())}(?![\p{{L}}\p{{N}}])", System.Text.RegularExpressions.RegexOptions.IgnoreCase) &&
                string.Equals(e.SourceLanguage, sourceLanguage, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(e.TargetLanguage, targetLanguage, StringComparison.OrdinalIgnoreCase)
            );

            // A partial hit returns only that entry's target text, not a translation of the whole
            // input. "Hello, world" has 12 characters, under the 50 limit, and misses the exact
            // pass. The seeded "Hello" entry then matches because the comma after it is neither a
            // letter nor a digit, so the result is just "你好". "Helloworld" would not match
            // "Hello", since the following "w" is a letter. The limit counts the untrimmed input,
            // so surrounding spaces can push an input past 50 and skip this pass.
            if (fuzzyEntry != null)
            {
                // Chinese characters count as letters for \p{L}, so a Chinese entry is matched
                // only where punctuation, spaces or the ends of the input border it. "你好" is not
                // matched inside "你好吗", but it is matched in "你好，朋友", because the full-width comma
                // is punctuation.
                fuzzyEntry.UseCount++;
                // Saves the same way as the exact branch. The count of the matched entry rises
                // even though that entry covered only part of the input.
                SaveDictionary();
                return fuzzyEntry.TargetText;
            }
        }

        // Null covers every miss: the input was too long for partial matching, or neither pass
        // found an entry for that language pair. The caller cannot tell these cases apart.
        return null;
    }

    /// <summary>
    /// 添加词条到词库
    /// </summary>
    public void AddEntry(string sourceText, string targetText, string sourceLanguage, string targetLanguage)
    {
        // If either side is blank, nothing is added or saved and the call reports nothing. Source
        // and target text are trimmed before they are stored. The language labels are stored
        // exactly as passed and later compared without trimming, so a label with a stray space
        // never matches the seed's "英文" or "中文".
        if (string.IsNullOrWhiteSpace(sourceText) || string.IsNullOrWhiteSpace(targetText))
            return;

        // 检查是否已存在
        var existing = entries.FirstOrDefault(e =>
            string.Equals(e.SourceText.Trim(), sourceText.Trim(), StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.SourceLanguage, sourceLanguage, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.TargetLanguage, targetLanguage, StringComparison.OrdinalIgnoreCase)
        );

        // An existing key is updated in place, so AddEntry never creates a second entry for a key
        // its test can see. The test is the same trimmed, case-insensitive comparison the exact
        // lookup uses, and only the first matching entry is touched.
        if (existing != null)
        {
            // 更新现有词条
            existing.TargetText = targetText.Trim();
            // Re-adding resets CreatedTime to now but keeps UseCount and the stored SourceText
            // spelling. Adding "hello" over the seeded "Hello" therefore leaves the key spelled
            // "Hello" and moves the entry ahead of equally used entries in listings, since seeded
            // entries are back-dated.
            existing.CreatedTime = DateTime.Now;
        }
        else
        {
            // 添加新词条
            entries.Add(new DictionaryEntry
            {
                SourceText = sourceText.Trim(),
                TargetText = targetText.Trim(),
                SourceLanguage = sourceLanguage,
                TargetLanguage = targetLanguage,
                CreatedTime = DateTime.Now,
                UseCount = 0
            });
        }

        // Saves once per call. ImportDictionary calls this once per entry, so it rewrites the file
        // once for every non-blank imported entry.
        SaveDictionary();
    }

    /// <summary>
    /// 删除词条
    /// </summary>
    public bool RemoveEntry(string sourceText, string sourceLanguage, string targetLanguage)
    {
        // Unlike lookup and add, removal compares source text without trimming, so an entry is
        // found only when the passed text equals the stored trimmed text apart from case. Every
        // entry with that key is removed, so a duplicate cannot keep answering lookups.
        var removed = entries.RemoveAll(e =>
            string.Equals(e.SourceText, sourceText, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.SourceLanguage, sourceLanguage, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(e.TargetLanguage, targetLanguage, StringComparison.OrdinalIgnoreCase)
        );

        // RemoveAll returns how many entries it removed. Any positive count triggers one save,
        // while zero leaves the file untouched and returns false.
        if (removed > 0)
        {
            // A single save covers however many duplicate entries were removed in this call.
            SaveDictionary();
            return true;
        }

        return false;
    }

    /// <summary>
    /// 获取所有词条
    /// </summary>
    public List<DictionaryEntry> GetAllEntries()
    {
        // Builds a new list, so a caller can reorder or extend the result without changing the
        // manager's list. Sorting is by UseCount descending, then CreatedTime descending. LINQ
        // ordering is stable, so entries tied on both keep their list order. Seeded entries get
        // random back-dated times, so unused seed entries appear in a shuffled order that differs
        // from one first run to another.
        return [.. entries.OrderByDescending(e => e.UseCount).ThenByDescending(e => e.CreatedTime)];
    }

    /// <summary>
    /// 搜索词条（模糊匹配）
    /// </summary>
    public List<DictionaryEntry> SearchEntries(string keyword)
    {
        // An empty or whitespace keyword returns the same result as GetAllEntries rather than an
        // empty list.
        if (string.IsNullOrWhiteSpace(keyword))
            return GetAllEntries();

        // A keyword with content is used untrimmed, so " cat" finds only texts containing that
        // leading space. The keyword is checked against both source and target text, across every
        // language pair, with no whole-word check. So "art" finds "art", "part" and "artificial
        // intelligence", plus the Chinese-to-English entries whose target contains those words.
        // Results are sorted like GetAllEntries.
        return [.. entries.Where(e =>
            e.SourceText.Contains(keyword, StringComparison.OrdinalIgnoreCase) ||
            e.TargetText.Contains(keyword, StringComparison.OrdinalIgnoreCase)
        ).OrderByDescending(e => e.UseCount)
         .ThenByDescending(e => e.CreatedTime)];
    }

    /// <summary>
    /// 保存词库
    /// </summary>
    private void SaveDictionary()
    {
        // Once loading has failed and the .bak copy could not be made, every save for the lifetime
        // of this instance is skipped, including the seeding save. The flag is never cleared.
        if (fileUnreadable)
            return;
        // Directory creation, serialization and writing share this try block, so a failure at any
        // step is caught and SaveDictionary never throws to its callers.
        try
        {
            var dir = Path.GetDirectoryName(dictionaryPath);
            // The folder may not exist on a first run, so it is created here only when it is
            // missing.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var options = new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            // The list is written in its current order, which is the order the next load and every
            // first-match rule will see.
            var json = System.Text.Json.JsonSerializer.Serialize(entries, options);
            // With Encoding.UTF8, WriteAllText begins the file with a byte-order mark. ReadAllText
            // in LoadDictionary recognizes the mark and drops it before parsing.
            File.WriteAllText(dictionaryPath, json, System.Text.Encoding.UTF8);
        }
        catch (Exception ex)
        {
            // Errors such as a read-only folder or a full disk reach debug output only. Callers
            // are not told, and the in-memory list keeps the change.
            System.Diagnostics.Debug.WriteLine($"保存词库失败: {ex.Message}");
        }
    }

    /// <summary>
    /// 加载词库
    /// </summary>
    private void LoadDictionary()
    {
        try
        {
            // A missing file is not an error: the list stays empty and the constructor then seeds
            // it.
            if (File.Exists(dictionaryPath))
            {
                // The read and the parse share one try block, so a failure in either lands in the
                // same catch below.
                var json = File.ReadAllText(dictionaryPath, System.Text.Encoding.UTF8);
                // Default serializer options are used on both sides, and neither sets a naming
                // policy, so the property names match those SaveDictionary writes. A file holding
                // only the JSON literal null yields null here without throwing.
                var loadedEntries = System.Text.Json.JsonSerializer.Deserialize<List<DictionaryEntry>>(json);
                // A null result leaves the list empty. A file containing just null is therefore
                // reseeded and then overwritten by the seeding save, with no .bak copy, because no
                // exception was thrown.
                if (loadedEntries != null)
                {
                    entries.Clear();
                    // The loaded order replaces whatever the list held, and it becomes the order
                    // for every first-match rule.
                    entries.AddRange(loadedEntries);
                }
            }
        }
        catch (Exception ex)
        {
            // Malformed JSON, an empty file and a read error all arrive here and are handled the
            // same way.
            System.Diagnostics.Debug.WriteLine($"加载词库失败: {ex.Message}");
            // A corrupt file empties the list, so the constructor then seeds defaults and the next
            // save overwrites the unreadable file, which is first copied to dictionary.json.bak.
            // A file that cannot even be copied, such as a locked one, is never saved over.
            entries.Clear();
            // The backup attempt has its own try block so that a failed copy cannot escape the
            // constructor.
            try
            {
                // Overwrite is true, so each failed start replaces the previous backup with the
                // current unreadable file.
                File.Copy(dictionaryPath, dictionaryPath + ".bak", true);
            }
            catch
            {
                // A copy failure of any cause sets the flag. The list still stays empty, so the
                // constructor seeds it, and the instance then works from memory only.
                fileUnreadable = true;
            }
        }
    }

    /// <summary>
    /// 获取词库统计信息
    /// </summary>
    public (int Count, int Usage) GetStatistics()
    {
        // Totals UseCount over every entry, duplicates included. Enumerable.Sum over int values
        // throws OverflowException if the total passes int.MaxValue.
        var totalUseCount = entries.Sum(e => e.UseCount);
        // Count includes duplicate keys, so it is the number of stored entries rather than the
        // number of distinct phrases.
        return (entries.Count, totalUseCount);
    }

    /// <summary>
    /// 导出词库
    /// </summary>
    public async Task<bool> ExportDictionary(string filePath)
    {
        // Export does not check fileUnreadable, so it can still write the in-memory list elsewhere
        // when the normal file is off limits.
        try
        {
            // Uses the same options as SaveDictionary, so an exported file can be read back by
            // ImportDictionary or placed as dictionary.json.
            var options = new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            // Entries go out in list order, unsorted, with their use counts and creation times.
            var json = System.Text.Json.JsonSerializer.Serialize(entries, options);
            // The target file is created or replaced. Missing folders are not created here, so a
            // path into a folder that does not exist fails and returns false.
            await File.WriteAllTextAsync(filePath, json, System.Text.Encoding.UTF8);
            return true;
        }
        catch
        {
            // Any exception, such as a bad path or denied access, yields false with no further
            // detail.
            return false;
        }
    }

    /// <summary>
    /// 导入词库
    /// </summary>
    public async Task<bool> ImportDictionary(string filePath)
    {
        try
        {
            // A missing or unreadable file throws here and ends in the catch below as false.
            var json = await File.ReadAllTextAsync(filePath, System.Text.Encoding.UTF8);
            // Each imported entry contributes only its four text fields. Imported use counts and
            // creation times are ignored, because merging goes through AddEntry.
            var importedEntries = System.Text.Json.JsonSerializer.Deserialize<List<DictionaryEntry>>(json);
            
            // A file holding the JSON literal null returns false and changes nothing.
            if (importedEntries != null)
            {
                // Merging runs one entry at a time. New keys are appended, existing keys get the
                // imported target text and a fresh creation time, and blank entries are skipped
                // silently. When the file repeats a key, the later target wins. Since AddEntry
                // saves each time, importing 200 non-blank entries rewrites dictionary.json 200
                // times.
                foreach (var entry in importedEntries)
                {
                    AddEntry(entry.SourceText, entry.TargetText, entry.SourceLanguage, entry.TargetLanguage);
                }
                // True means the file parsed, even if every entry was blank and nothing changed. A
                // null element in the array throws when its fields are read; the entries merged
                // before it stay in the list, and the call returns false.
                return true;
            }
            return false;
        }
        catch
        {
            // Read failures and malformed JSON both come here. Nothing is merged when the failure
            // is in reading or parsing.
            return false;
        }
    }

    /// <summary>
    /// 初始化默认词库数据
    /// </summary>
    private void InitializeDefaultDictionary()
    {
        // Seeding happens only into an empty list, so any loaded entry, even a single user entry,
        // keeps the built-in words from being added.
        if (entries.Count > 0)
            return;

        var defaultEntries = new List<(string source, string target, string sourceLang, string targetLang)>
        {
            // ========== 英文到中文基础词汇 ==========
            // 问候语
            ("Hello", "你好", "英文", "中文"),
            ("Hi", "嗨", "英文", "中文"),
            ("Hey", "嘿", "英文", "中文"),
            ("Good morning", "早上好", "英文", "中文"),
            ("Good afternoon", "下午好", "英文", "中文"),
            ("Good evening", "晚上好", "英文", "中文"),
            ("Good night", "晚安", "英文", "中文"),
            ("Have a good day", "祝你今天愉快", "英文", "中文"),
            ("Take care", "保重", "英文", "中文"),
            ("See you soon", "很快再见", "英文", "中文"),
            ("See you tomorrow", "明天见", "英文", "中文"),
            ("See you next time", "下次见", "英文", "中文"),
            ("Bye", "拜拜", "英文", "中文"),
            ("Goodbye", "再见", "英文", "中文"),
            ("Farewell", "告别", "英文", "中文"),
            ("Welcome", "欢迎", "英文", "中文"),
            ("Welcome back", "欢迎回来", "英文", "中文"),
            ("Long time no see", "好久不见", "英文", "中文"),
            ("How's it going?", "怎么样？", "英文", "中文"),
            ("What's up?", "最近怎样？", "英文", "中文"),
            ("How have you been?", "你最近好吗？", "英文", "中文"),
            ("Nice to see you", "很高兴见到你", "英文", "中文"),
            ("Glad to meet you", "很高兴认识你", "英文", "中文"),
            
            // 常用短语
            ("Thank you", "谢谢", "英文", "中文"),
            ("Thank you very much", "非常感谢", "英文", "中文"),
            ("Thanks a lot", "多谢", "英文", "中文"),
            ("Many thanks", "万分感谢", "英文", "中文"),
            ("Please", "请", "英文", "中文"),
            ("Sorry", "对不起", "英文", "中文"),
            ("I'm sorry", "我很抱歉", "英文", "中文"),
            ("Excuse me", "打扰一下", "英文", "中文"),
            ("Pardon me", "不好意思", "英文", "中文"),
            ("My apologies", "我道歉", "英文", "中文"),
            ("No problem", "没问题", "英文", "中文"),
            ("Don't worry about it", "别担心", "英文", "中文"),
            ("It's okay", "没关系", "英文", "中文"),
            ("Yes", "是的", "英文", "中文"),
            ("No", "不", "英文", "中文"),
            ("Maybe", "也许", "英文", "中文"),
            ("Of course", "当然", "英文", "中文"),
            ("Certainly", "肯定", "英文", "中文"),
            ("Absolutely", "绝对", "英文", "中文"),
            ("Definitely", "肯定地", "英文", "中文"),
            
            // 反向 - 中文到英文
            ("你好", "Hello", "中文", "英文"),
            ("嗨", "Hi", "中文", "英文"),
            ("嘿", "Hey", "中文", "英文"),
            ("早上好", "Good morning", "中文", "英文"),
            ("下午好", "Good afternoon", "中文", "英文"),
            ("晚上好", "Good evening", "中文", "英文"),
            ("晚安", "Good night", "中文", "英文"),
            ("祝你今天愉快", "Have a good day", "中文", "英文"),
            ("保重", "Take care", "中文", "英文"),
            ("很快再见", "See you soon", "中文", "英文"),
            ("明天见", "See you tomorrow", "中文", "英文"),
            ("下次见", "See you next time", "中文", "英文"),
            ("拜拜", "Bye", "中文", "英文"),
            ("再见", "Goodbye", "中文", "英文"),
            ("告别", "Farewell", "中文", "英文"),
            ("欢迎", "Welcome", "中文", "英文"),
            ("欢迎回来", "Welcome back", "中文", "英文"),
            ("好久不见", "Long time no see", "中文", "英文"),
            ("怎么样？", "How's it going?", "中文", "英文"),
            ("最近怎样？", "What's up?", "中文", "英文"),
            ("你最近好吗？", "How have you been?", "中文", "英文"),
            ("很高兴见到你", "Nice to see you", "中文", "英文"),
            ("很高兴认识你", "Glad to meet you", "中文", "英文"),
            
            ("谢谢", "Thank you", "中文", "英文"),
            ("非常感谢", "Thank you very much", "中文", "英文"),
            ("多谢", "Thanks a lot", "中文", "英文"),
            ("万分感谢", "Many thanks", "中文", "英文"),
            ("对不起", "Sorry", "中文", "英文"),
            ("我很抱歉", "I'm sorry", "中文", "英文"),
            ("打扰一下", "Excuse me", "中文", "英文"),
            ("不好意思", "Pardon me", "中文", "英文"),
            ("我道歉", "My apologies", "中文", "英文"),
            ("没问题", "No problem", "中文", "英文"),
            ("别担心", "Don't worry about it", "中文", "英文"),
            ("没关系", "It's okay", "中文", "英文"),
            ("是的", "Yes", "中文", "英文"),
            ("不", "No", "中文", "英文"),
            ("也许", "Maybe", "中文", "英文"),
            ("当然", "Of course", "中文", "英文"),
            ("肯定", "Certainly", "中文", "英文"),
            ("绝对", "Absolutely", "中文", "英文"),
            ("肯定地", "Definitely", "中文", "英文"),
            ("请", "Please", "中文", "英文"),
            
            // ========== 常用单词 ==========
            // 数字
            ("One", "一", "英文", "中文"),
            ("Two", "二", "英文", "中文"),
            ("Three", "三", "英文", "中文"),
            ("Four", "四", "英文", "中文"),
            ("Five", "五", "英文", "中文"),
            ("Ten", "十", "英文", "中文"),
            ("Hundred", "百", "英文", "中文"),
            ("Thousand", "千", "英文", "中文"),
            
            // 时间
            ("Today", "今天", "英文", "中文"),
            ("Tomorrow", "明天", "英文", "中文"),
            ("Yesterday", "昨天", "英文", "中文"),
            ("Morning", "早上", "英文", "中文"),
            ("Afternoon", "下午", "英文", "中文"),
            ("Evening", "晚上", "英文", "中文"),
            ("Night", "夜晚", "英文", "中文"),
            ("Week", "星期", "英文", "中文"),
            ("Month", "月", "英文", "中文"),
            ("Year", "年", "英文", "中文"),
            
            // 颜色
            ("Red", "红色", "英文", "中文"),
            ("Blue", "蓝色", "英文", "中文"),
            ("Green", "绿色", "英文", "中文"),
            ("Yellow", "黄色", "英文", "中文"),
            ("Black", "黑色", "英文", "中文"),
            ("White", "白色", "英文", "中文"),
            ("Orange", "橙色", "英文", "中文"),
            ("Purple", "紫色", "英文", "中文"),
            
            // 家庭成员
            ("Father", "父亲", "英文", "中文"),
            ("Mother", "母亲", "英文", "中文"),
            ("Brother", "兄弟", "英文", "中文"),
            ("Sister", "姐妹", "英文", "中文"),
            ("Son", "儿子", "英文", "中文"),
            ("Daughter", "女儿", "英文", "中文"),
            ("Husband", "丈夫", "英文", "中文"),
            ("Wife", "妻子", "英文", "中文"),
            
            // 身体部位
            ("Head", "头", "英文", "中文"),
            ("Hand", "手", "英文", "中文"),
            ("Foot", "脚", "英文", "中文"),
            ("Eye", "眼睛", "英文", "中文"),
            ("Nose", "鼻子", "英文", "中文"),
            ("Mouth", "嘴巴", "英文", "中文"),
            ("Ear", "耳朵", "英文", "中文"),
            
            // 食物
            ("Apple", "苹果", "英文", "中文"),
            ("Banana", "香蕉", "英文", "中文"),
            ("Orange", "橙子", "英文", "中文"),
            ("Rice", "米饭", "英文", "中文"),
            ("Bread", "面包", "英文", "中文"),
            ("Water", "水", "英文", "中文"),
            ("Coffee", "咖啡", "英文", "中文"),
            ("Tea", "茶", "英文", "中文"),
            ("Milk", "牛奶", "英文", "中文"),
            
            // 动物
            ("Cat", "猫", "英文", "中文"),
            ("Dog", "狗", "英文", "中文"),
            ("Bird", "鸟", "英文", "中文"),
            ("Fish", "鱼", "英文", "中文"),
            ("Horse", "马", "英文", "中文"),
            ("Cow", "牛", "英文", "中文"),
            ("Pig", "猪", "英文", "中文"),
            
            // 交通工具
            ("Car", "汽车", "英文", "中文"),
            ("Bus", "公交车", "英文", "中文"),
            ("Train", "火车", "英文", "中文"),
            ("Plane", "飞机", "英文", "中文"),
            ("Bicycle", "自行车", "英文", "中文"),
            ("Motorcycle", "摩托车", "英文", "中文"),
            
            // 学校
            ("School", "学校", "英文", "中文"),
            ("Teacher", "老师", "英文", "中文"),
            ("Student", "学生", "英文", "中文"),
            ("Book", "书", "英文", "中文"),
            ("Pen", "笔", "英文", "中文"),
            ("Computer", "电脑", "英文", "中文"),
            
            // 工作
            ("Office", "办公室", "英文", "中文"),
            ("Work", "工作", "英文", "中文"),
            ("Study", "学习", "英文", "中文"),
            
            // 互联网
            ("Internet", "互联网", "英文", "中文"),
            ("Website", "网站", "英文", "中文"),
            ("Email", "电子邮件", "英文", "中文"),
            ("Password", "密码", "英文", "中文"),
            ("Download", "下载", "英文", "中文"),
            ("Upload", "上传", "英文", "中文"),
            
            // 计算机
            ("Software", "软件", "英文", "中文"),
            ("Hardware", "硬件", "英文", "中文"),
            ("Database", "数据库", "英文", "中文"),
            ("Programming", "编程", "英文", "中文"),
            
            // 情感
            ("Happy", "快乐", "英文", "中文"),
            ("Sad", "悲伤", "英文", "中文"),
            ("Angry", "生气", "英文", "中文"),
            ("Love", "爱", "英文", "中文"),
            ("Like", "喜欢", "英文", "中文"),
            ("Hate", "讨厌", "英文", "中文"),
            ("Hope", "希望", "英文", "中文"),
            ("Dream", "梦想", "英文", "中文"),
            
            // 天气
            ("Sunny", "晴天", "英文", "中文"),
            ("Rainy", "雨天", "英文", "中文"),
            ("Cloudy", "多云", "英文", "中文"),
            ("Snow", "雪", "英文", "中文"),
            ("Wind", "风", "英文", "中文"),
            ("Hot", "热", "英文", "中文"),
            ("Cold", "冷", "英文", "中文"),
            ("Weather", "天气", "英文", "中文"),
            
            // 方向
            ("Left", "左", "英文", "中文"),
            ("Right", "右", "英文", "中文"),
            ("Up", "上", "英文", "中文"),
            ("Down", "下", "英文", "中文"),
            ("Front", "前面", "英文", "中文"),
            ("Back", "后面", "英文", "中文"),
            ("Inside", "里面", "英文", "中文"),
            ("Outside", "外面", "英文", "中文"),
            
            // 位置
            ("Here", "这里", "英文", "中文"),
            ("There", "那里", "英文", "中文"),
            
            // 动作
            ("Go", "去", "英文", "中文"),
            ("Come", "来", "英文", "中文"),
            ("See", "看", "英文", "中文"),
            ("Hear", "听", "英文", "中文"),
            ("Speak", "说", "英文", "中文"),
            ("Read", "读", "英文", "中文"),
            ("Write", "写", "英文", "中文"),
            ("Eat", "吃", "英文", "中文"),
            ("Drink", "喝", "英文", "中文"),
            ("Sleep", "睡觉", "英文", "中文"),
            ("Walk", "走", "英文", "中文"),
            ("Run", "跑", "英文", "中文"),
            ("Buy", "买", "英文", "中文"),
            ("Sell", "卖", "英文", "中文"),
            ("Give", "给", "英文", "中文"),
            ("Take", "拿", "英文", "中文"),
            ("Make", "做", "英文", "中文"),
            ("Use", "使用", "英文", "中文"),
            ("Open", "打开", "英文", "中文"),
            ("Close", "关闭", "英文", "中文"),
            
            // 形容词
            ("Big", "大", "英文", "中文"),
            ("Small", "小", "英文", "中文"),
            ("Good", "好", "英文", "中文"),
            ("Bad", "坏", "英文", "中文"),
            ("New", "新", "英文", "中文"),
            ("Old", "旧", "英文", "中文"),
            ("Fast", "快", "英文", "中文"),
            ("Slow", "慢", "英文", "中文"),
            ("Easy", "容易", "英文", "中文"),
            ("Difficult", "困难", "英文", "中文"),
            ("Beautiful", "美丽", "英文", "中文"),
            ("Ugly", "丑陋", "英文", "中文"),
            
            // 地点
            ("Home", "家", "英文", "中文"),
            ("Hotel", "酒店", "英文", "中文"),
            ("Restaurant", "餐厅", "英文", "中文"),
            ("Hospital", "医院", "英文", "中文"),
            ("Bank", "银行", "英文", "中文"),
            ("Store", "商店", "英文", "中文"),
            ("Market", "市场", "英文", "中文"),
            ("Park", "公园", "英文", "中文"),
            ("Library", "图书馆", "英文", "中文"),
            ("Museum", "博物馆", "英文", "中文"),
            
            // 常用问句
            ("How are you?", "你好吗？", "英文", "中文"),
            ("What's your name?", "你叫什么名字？", "英文", "中文"),
            ("Nice to meet you", "很高兴见到你", "英文", "中文"),
            ("How much?", "多少钱？", "英文", "中文"),
            ("Where is...?", "...在哪里？", "英文", "中文"),
            ("I don't understand", "我不明白", "英文", "中文"),
            ("Can you help me?", "你能帮助我吗？", "英文", "中文"),
            ("I'm sorry", "我很抱歉", "英文", "中文"),
            ("You're welcome", "不客气", "英文", "中文"),
            ("See you later", "待会见", "英文", "中文"),
            
            // 中文问句
            ("你好吗？", "How are you?", "中文", "英文"),
            ("我很好", "I'm fine", "中文", "英文"),
            ("还不错", "Not bad", "中文", "英文"),
            ("很好", "Very good", "中文", "英文"),
            ("还可以", "So-so", "中文", "英文"),
            ("很高兴见到你", "Nice to meet you", "中文", "英文"),
            ("多少钱？", "How much?", "中文", "英文"),
            ("不客气", "You're welcome", "中文", "英文"),
            ("我爱你", "I love you", "中文", "英文"),
            
            // ========== 常用祝福语和回复 ==========
            // 中文祝福
            ("生日快乐", "Happy birthday", "中文", "英文"),
            ("新年快乐", "Happy New Year", "中文", "英文"),
            ("圣诞快乐", "Merry Christmas", "中文", "英文"),
            ("祝你好运", "Good luck", "中文", "英文"),
            ("恭喜", "Congratulations", "中文", "英文"),
            ("万事如意", "Best wishes", "中文", "英文"),
            ("身体健康", "Good health", "中文", "英文"),
            ("工作顺利", "Good luck with work", "中文", "英文"),
            ("学习进步", "Good luck with studies", "中文", "英文"),
            ("旅途愉快", "Have a nice trip", "中文", "英文"),
            ("一路平安", "Safe journey", "中文", "英文"),
            ("周末愉快", "Have a nice weekend", "中文", "英文"),
            ("节日快乐", "Happy holidays", "中文", "英文"),
            
            // 其他常用回复
            ("How are you?", "你好吗？", "英文", "中文"),
            ("I'm fine", "我很好", "英文", "中文"),
            ("Not bad", "还不错", "英文", "中文"),
            ("Very good", "很好", "英文", "中文"),
            ("So-so", "还可以", "英文", "中文"),
            ("Good luck", "祝你好运", "英文", "中文"),
            ("Congratulations", "恭喜", "英文", "中文"),
            ("Best wishes", "万事如意", "英文", "中文"),
            ("Good health", "身体健康", "英文", "中文"),
            ("Good luck with work", "工作顺利", "英文", "中文"),
            ("Good luck with studies", "学习进步", "英文", "中文"),
            ("Have a nice trip", "旅途愉快", "英文", "中文"),
            ("Safe journey", "一路平安", "英文", "中文"),
            ("Have a nice weekend", "周末愉快", "英文", "中文"),
            ("Happy holidays", "节日快乐", "英文", "中文"),
            ("Happy birthday", "生日快乐", "英文", "中文"),
            ("Happy New Year", "新年快乐", "英文", "中文"),
            ("Merry Christmas", "圣诞快乐", "英文", "中文"),
            
            // 科技领域术语词汇
            ("服务器", "server", "中文", "英文"),
            ("数据库", "database", "中文", "英文"),
            ("接口", "API", "中文", "英文"),
            ("前端", "frontend", "中文", "英文"),
            ("后端", "backend", "中文", "英文"),
            ("缓存", "cache", "中文", "英文"),
            ("虚拟机", "virtual machine", "中文", "英文"),
            ("云计算", "cloud computing", "中文", "英文"),
            ("网络安全", "network security", "中文", "英文"),
            ("大数据", "big data", "中文", "英文"),
            ("人工智能", "artificial intelligence", "中文", "英文"),
            ("区块链", "blockchain", "中文", "英文"),
            ("物联网", "Internet of Things", "中文", "英文"),
            ("算法", "algorithm", "中文", "英文"),
            ("代码", "code", "中文", "英文"),
            ("调试", "debug", "中文", "英文"),
            ("测试", "test", "中文", "英文"),
            ("部署", "deploy", "中文", "英文"),
            ("运维", "operation and maintenance", "中文", "英文"),
            ("敏捷开发", "agile development", "中文", "英文"),
            ("server", "服务器", "英文", "中文"),
            ("database", "数据库", "英文", "中文"),
            ("API", "接口", "英文", "中文"),
            ("frontend", "前端", "英文", "中文"),
            ("backend", "后端", "英文", "中文"),
            ("cache", "缓存", "英文", "中文"),
            ("virtual machine", "虚拟机", "英文", "中文"),
            ("cloud computing", "云计算", "英文", "中文"),
            ("network security", "网络安全", "英文", "中文"),
            ("big data", "大数据", "英文", "中文"),
            ("artificial intelligence", "人工智能", "英文", "中文"),
            ("blockchain", "区块链", "英文", "中文"),
            ("Internet of Things", "物联网", "英文", "中文"),
            ("algorithm", "算法", "英文", "中文"),
            ("code", "代码", "英文", "中文"),
            ("debug", "调试", "英文", "中文"),
            ("test", "测试", "英文", "中文"),
            ("deploy", "部署", "英文", "中文"),
            ("operation and maintenance", "运维", "英文", "中文"),
            ("agile development", "敏捷开发", "英文", "中文"),

            // 金融领域术语词汇
            ("利率", "interest rate", "中文", "英文"),
            ("债券", "bond", "中文", "英文"),
            ("股票", "stock", "中文", "英文"),
            ("基金", "fund", "中文", "英文"),
            ("期货", "futures", "中文", "英文"),
            ("外汇", "foreign exchange", "中文", "英文"),
            ("保险", "insurance", "中文", "英文"),
            ("信贷", "credit", "中文", "英文"),
            ("资产", "asset", "中文", "英文"),
            ("负债", "liability", "中文", "英文"),
            ("净值", "net value", "中文", "英文"),
            ("风险", "risk", "中文", "英文"),
            ("收益", "return", "中文", "英文"),
            ("投资", "investment", "中文", "英文"),
            ("interest rate", "利率", "英文", "中文"),
            ("bond", "债券", "英文", "中文"),
            ("stock", "股票", "英文", "中文"),
            ("fund", "基金", "英文", "中文"),
            ("futures", "期货", "英文", "中文"),
            ("foreign exchange", "外汇", "英文", "中文"),
            ("insurance", "保险", "英文", "中文"),
            ("credit", "信贷", "英文", "中文"),
            ("asset", "资产", "英文", "中文"),
            ("liability", "负债", "英文", "中文"),
            ("net value", "净值", "英文", "中文"),
            ("risk", "风险", "英文", "中文"),
            ("return", "收益", "英文", "中文"),
            ("investment", "投资", "英文", "中文"),

            // 医疗领域术语词汇
            ("诊断", "diagnosis", "中文", "英文"),
            ("手术", "surgery", "中文", "英文"),
            ("药物", "medicine", "中文", "英文"),
            ("疫苗", "vaccine", "中文", "英文"),
            ("处方", "prescription", "中文", "英文"),
            ("住院", "hospitalization", "中文", "英文"),
            ("门诊", "outpatient", "中文", "英文"),
            ("急诊", "emergency", "中文", "英文"),
            ("护理", "nursing", "中文", "英文"),
            ("康复", "rehabilitation", "中文", "英文"),
            ("diagnosis", "诊断", "英文", "中文"),
            ("surgery", "手术", "英文", "中文"),
            ("medicine", "药物", "英文", "中文"),
            ("vaccine", "疫苗", "英文", "中文"),
            ("prescription", "处方", "英文", "中文"),
            ("hospitalization", "住院", "英文", "中文"),
            ("outpatient", "门诊", "英文", "中文"),
            ("emergency", "急诊", "英文", "中文"),
            ("nursing", "护理", "英文", "中文"),
            ("rehabilitation", "康复", "英文", "中文"),

            // 法律领域术语词汇
            ("合同", "contract", "中文", "英文"),
            ("诉讼", "litigation", "中文", "英文"),
            ("仲裁", "arbitration", "中文", "英文"),
            ("判决", "judgment", "中文", "英文"),
            ("证据", "evidence", "中文", "英文"),
            ("律师", "lawyer", "中文", "英文"),
            ("法官", "judge", "中文", "英文"),
            ("原告", "plaintiff", "中文", "英文"),
            ("被告", "defendant", "中文", "英文"),
            ("contract", "合同", "英文", "中文"),
            ("litigation", "诉讼", "英文", "中文"),
            ("arbitration", "仲裁", "英文", "中文"),
            ("judgment", "判决", "英文", "中文"),
            ("evidence", "证据", "英文", "中文"),
            ("lawyer", "律师", "英文", "中文"),
            ("judge", "法官", "英文", "中文"),
            ("plaintiff", "原告", "英文", "中文"),
            ("defendant", "被告", "英文", "中文"),

            // 制造业领域术语词汇
            ("零件", "part", "中文", "英文"),
            ("装配", "assembly", "中文", "英文"),
            ("加工", "machining", "中文", "英文"),
            ("模具", "mold", "中文", "英文"),
            ("设备", "equipment", "中文", "英文"),
            ("自动化", "automation", "中文", "英文"),
            ("机器人", "robot", "中文", "英文"),
            ("传感器", "sensor", "中文", "英文"),
            ("轴承", "bearing", "中文", "英文"),
            ("part", "零件", "英文", "中文"),
            ("assembly", "装配", "英文", "中文"),
            ("machining", "加工", "英文", "中文"),
            ("mold", "模具", "英文", "中文"),
            ("equipment", "设备", "英文", "中文"),
            ("automation", "自动化", "英文", "中文"),
            ("robot", "机器人", "英文", "中文"),
            ("sensor", "传感器", "英文", "中文"),
            ("bearing", "轴承", "英文", "中文"),

            // 建筑领域术语词汇
            ("建筑", "architecture", "中文", "英文"),
            ("结构", "structure", "中文", "英文"),
            ("施工", "construction", "中文", "英文"),
            ("图纸", "drawing", "中文", "英文"),
            ("混凝土", "concrete", "中文", "英文"),
            ("钢筋", "rebar", "中文", "英文"),
            ("楼层", "floor", "中文", "英文"),
            ("地基", "foundation", "中文", "英文"),
            ("architecture", "建筑", "英文", "中文"),
            ("structure", "结构", "英文", "中文"),
            ("construction", "施工", "英文", "中文"),
            ("drawing", "图纸", "英文", "中文"),
            ("concrete", "混凝土", "英文", "中文"),
            ("rebar", "钢筋", "英文", "中文"),
            ("floor", "楼层", "英文", "中文"),
            ("foundation", "地基", "英文", "中文"),

            // 教育领域术语词汇
            ("课程", "course", "中文", "英文"),
            ("学分", "credit", "中文", "英文"),
            ("论文", "thesis", "中文", "英文"),
            ("考试", "exam", "中文", "英文"),
            ("成绩", "grade", "中文", "英文"),
            ("学位", "degree", "中文", "英文"),
            ("讲座", "lecture", "中文", "英文"),
            ("研究", "research", "中文", "英文"),
            ("course", "课程", "英文", "中文"),
            ("credit", "学分", "英文", "中文"),
            ("thesis", "论文", "英文", "中文"),
            ("exam", "考试", "英文", "中文"),
            ("grade", "成绩", "英文", "中文"),
            ("degree", "学位", "英文", "中文"),
            ("lecture", "讲座", "英文", "中文"),
            ("research", "研究", "英文", "中文"),

            // 物流领域术语词汇
            ("物流", "logistics", "中文", "英文"),
            ("运输", "transportation", "中文", "英文"),
            ("仓库", "warehouse", "中文", "英文"),
            ("快递", "express delivery", "中文", "英文"),
            ("货物", "cargo", "中文", "英文"),
            ("清关", "customs clearance", "中文", "英文"),
            ("配送", "distribution", "中文", "英文"),
            ("logistics", "物流", "英文", "中文"),
            ("transportation", "运输", "英文", "中文"),
            ("warehouse", "仓库", "英文", "中文"),
            ("express delivery", "快递", "英文", "中文"),
            ("cargo", "货物", "英文", "中文"),
            ("customs clearance", "清关", "英文", "中文"),
            ("distribution", "配送", "英文", "中文"),

            // 能源领域术语词汇
            ("能源", "energy", "中文", "英文"),
            ("石油", "petroleum", "中文", "英文"),
            ("天然气", "natural gas", "中文", "英文"),
            ("煤炭", "coal", "中文", "英文"),
            ("电力", "electricity", "中文", "英文"),
            ("化学品", "chemical", "中文", "英文"),
            ("材料", "material", "中文", "英文"),
            ("塑料", "plastic", "中文", "英文"),
            ("金属", "metal", "中文", "英文"),
            ("energy", "能源", "英文", "中文"),
            ("petroleum", "石油", "英文", "中文"),
            ("natural gas", "天然气", "英文", "中文"),
            ("coal", "煤炭", "英文", "中文"),
            ("electricity", "电力", "英文", "中文"),
            ("chemical", "化学品", "英文", "中文"),
            ("material", "材料", "英文", "中文"),
            ("plastic", "塑料", "英文", "中文"),
            ("metal", "金属", "英文", "中文"),

            // 汽车领域术语词汇
            ("汽车", "car", "中文", "英文"),
            ("发动机", "engine", "中文", "英文"),
            ("轮胎", "tire", "中文", "英文"),
            ("刹车", "brake", "中文", "英文"),
            ("方向盘", "steering wheel", "中文", "英文"),
            ("变速箱", "gearbox", "中文", "英文"),
            ("底盘", "chassis", "中文", "英文"),
            ("油门", "accelerator", "中文", "英文"),
            ("car", "汽车", "英文", "中文"),
            ("engine", "发动机", "英文", "中文"),
            ("tire", "轮胎", "英文", "中文"),
            ("brake", "刹车", "英文", "中文"),
            ("steering wheel", "方向盘", "英文", "中文"),
            ("gearbox", "变速箱", "英文", "中文"),
            ("chassis", "底盘", "英文", "中文"),
            ("accelerator", "油门", "英文", "中文"),

            // 农业领域术语词汇
            ("农业", "agriculture", "中文", "英文"),
            ("种植", "planting", "中文", "英文"),
            ("收获", "harvest", "中文", "英文"),
            ("灌溉", "irrigation", "中文", "英文"),
            ("肥料", "fertilizer", "中文", "英文"),
            ("农药", "pesticide", "中文", "英文"),
            ("粮食", "grain", "中文", "英文"),
            ("蔬菜", "vegetable", "中文", "英文"),
            ("水果", "fruit", "中文", "英文"),
            ("agriculture", "农业", "英文", "中文"),
            ("planting", "种植", "英文", "中文"),
            ("harvest", "收获", "英文", "中文"),
            ("irrigation", "灌溉", "英文", "中文"),
            ("fertilizer", "肥料", "英文", "中文"),
            ("pesticide", "农药", "英文", "中文"),
            ("grain", "粮食", "英文", "中文"),
            ("vegetable", "蔬菜", "英文", "中文"),
            ("fruit", "水果", "英文", "中文"),

            // 航空航天领域术语词汇
            ("飞机", "aircraft", "中文", "英文"),
            ("发动机", "engine", "中文", "英文"),
            ("机翼", "wing", "中文", "英文"),
            ("起落架", "landing gear", "中文", "英文"),
            ("驾驶舱", "cockpit", "中文", "英文"),
            ("客舱", "cabin", "中文", "英文"),
            ("航线", "route", "中文", "英文"),
            ("空管", "air traffic control", "中文", "英文"),
            ("卫星", "satellite", "中文", "英文"),
            ("火箭", "rocket", "中文", "英文"),
            ("航天器", "spacecraft", "中文", "英文"),
            ("轨道", "orbit", "中文", "英文"),
            ("aircraft", "飞机", "英文", "中文"),
            ("wing", "机翼", "英文", "中文"),
            ("landing gear", "起落架", "英文", "中文"),
            ("cockpit", "驾驶舱", "英文", "中文"),
            ("cabin", "客舱", "英文", "中文"),
            ("route", "航线", "英文", "中文"),
            ("air traffic control", "空管", "英文", "中文"),
            ("satellite", "卫星", "英文", "中文"),
            ("rocket", "火箭", "英文", "中文"),
            ("spacecraft", "航天器", "英文", "中文"),
            ("orbit", "轨道", "英文", "中文"),

            // 航海领域术语词汇
            ("船舶", "vessel", "中文", "英文"),
            ("货船", "cargo ship", "中文", "英文"),
            ("客船", "passenger ship", "中文", "英文"),
            ("油轮", "tanker", "中文", "英文"),
            ("集装箱", "container", "中文", "英文"),
            ("港口", "port", "中文", "英文"),
            ("码头", "dock", "中文", "英文"),
            ("锚", "anchor", "中文", "英文"),
            ("舵", "rudder", "中文", "英文"),
            ("螺旋桨", "propeller", "中文", "英文"),
            ("vessel", "船舶", "英文", "中文"),
            ("cargo ship", "货船", "英文", "中文"),
            ("passenger ship", "客船", "英文", "中文"),
            ("tanker", "油轮", "英文", "中文"),
            ("container", "集装箱", "英文", "中文"),
            ("port", "港口", "英文", "中文"),
            ("dock", "码头", "英文", "中文"),
            ("anchor", "锚", "英文", "中文"),
            ("rudder", "舵", "英文", "中文"),
            ("propeller", "螺旋桨", "英文", "中文"),

            // 电子元器件领域术语词汇
            ("芯片", "chip", "中文", "英文"),
            ("集成电路", "integrated circuit", "中文", "英文"),
            ("晶体管", "transistor", "中文", "英文"),
            ("二极管", "diode", "中文", "英文"),
            ("电阻", "resistor", "中文", "英文"),
            ("电容", "capacitor", "中文", "英文"),
            ("电感", "inductor", "中文", "英文"),
            ("电路板", "circuit board", "中文", "英文"),
            ("焊接", "soldering", "中文", "英文"),
            ("封装", "packaging", "中文", "英文"),
            ("晶圆", "wafer", "中文", "英文"),
            ("光刻", "photolithography", "中文", "英文"),
            ("chip", "芯片", "英文", "中文"),
            ("integrated circuit", "集成电路", "英文", "中文"),
            ("transistor", "晶体管", "英文", "中文"),
            ("diode", "二极管", "英文", "中文"),
            ("resistor", "电阻", "英文", "中文"),
            ("capacitor", "电容", "英文", "中文"),
            ("inductor", "电感", "英文", "中文"),
            ("circuit board", "电路板", "英文", "中文"),
            ("soldering", "焊接", "英文", "中文"),
            ("packaging", "封装", "英文", "中文"),
            ("wafer", "晶圆", "英文", "中文"),
            ("photolithography", "光刻", "英文", "中文"),

            // 通信领域术语词汇
            ("基站", "base station", "中文", "英文"),
            ("天线", "antenna", "中文", "英文"),
            ("信号", "signal", "中文", "英文"),
            ("频率", "frequency", "中文", "英文"),
            ("带宽", "bandwidth", "中文", "英文"),
            ("调制", "modulation", "中文", "英文"),
            ("解调", "demodulation", "中文", "英文"),
            ("光纤", "optical fiber", "中文", "英文"),
            ("路由器", "router", "中文", "英文"),
            ("交换机", "switch", "中文", "英文"),
            ("网关", "gateway", "中文", "英文"),
            ("协议", "protocol", "中文", "英文"),
            ("base station", "基站", "英文", "中文"),
            ("antenna", "天线", "英文", "中文"),
            ("signal", "信号", "英文", "中文"),
            ("frequency", "频率", "英文", "中文"),
            ("bandwidth", "带宽", "英文", "中文"),
            ("modulation", "调制", "英文", "中文"),
            ("demodulation", "解调", "英文", "中文"),
            ("optical fiber", "光纤", "英文", "中文"),
            ("router", "路由器", "英文", "中文"),
            ("switch", "交换机", "英文", "中文"),
            ("gateway", "网关", "英文", "中文"),
            ("protocol", "协议", "英文", "中文"),

            // 环境保护领域术语词汇
            ("环保", "environmental protection", "中文", "英文"),
            ("污染", "pollution", "中文", "英文"),
            ("排放", "emission", "中文", "英文"),
            ("废物", "waste", "中文", "英文"),
            ("回收", "recycling", "中文", "英文"),
            ("太阳能", "solar energy", "中文", "英文"),
            ("风能", "wind energy", "中文", "英文"),
            ("水能", "hydropower", "中文", "英文"),
            ("核能", "nuclear energy", "中文", "英文"),
            ("生物质能", "biomass energy", "中文", "英文"),
            ("地热能", "geothermal energy", "中文", "英文"),
            ("environmental protection", "环保", "英文", "中文"),
            ("pollution", "污染", "英文", "中文"),
            ("emission", "排放", "英文", "中文"),
            ("waste", "废物", "英文", "中文"),
            ("recycling", "回收", "英文", "中文"),
            ("solar energy", "太阳能", "英文", "中文"),
            ("wind energy", "风能", "英文", "中文"),
            ("hydropower", "水能", "英文", "中文"),
            ("nuclear energy", "核能", "英文", "中文"),
            ("biomass energy", "生物质能", "英文", "中文"),
            ("geothermal energy", "地热能", "英文", "中文"),

            // 旅游领域术语词汇
            ("旅游", "tourism", "中文", "英文"),
            ("酒店", "hotel", "中文", "英文"),
            ("景点", "attraction", "中文", "英文"),
            ("导游", "tour guide", "中文", "英文"),
            ("旅行社", "travel agency", "中文", "英文"),
            ("机票", "air ticket", "中文", "英文"),
            ("护照", "passport", "中文", "英文"),
            ("签证", "visa", "中文", "英文"),
            ("预订", "booking", "中文", "英文"),
            ("入住", "check-in", "中文", "英文"),
            ("退房", "check-out", "中文", "英文"),
            ("客房", "room", "中文", "英文"),
            ("tourism", "旅游", "英文", "中文"),
            ("hotel", "酒店", "英文", "中文"),
            ("attraction", "景点", "英文", "中文"),
            ("tour guide", "导游", "英文", "中文"),
            ("travel agency", "旅行社", "英文", "中文"),
            ("air ticket", "机票", "英文", "中文"),
            ("passport", "护照", "英文", "中文"),
            ("visa", "签证", "英文", "中文"),
            ("booking", "预订", "英文", "中文"),
            ("check-in", "入住", "英文", "中文"),
            ("check-out", "退房", "英文", "中文"),
            ("room", "客房", "英文", "中文"),

            // 餐饮领域术语词汇
            ("餐厅", "restaurant", "中文", "英文"),
            ("厨师", "chef", "中文", "英文"),
            ("菜单", "menu", "中文", "英文"),
            ("食材", "ingredient", "中文", "英文"),
            ("烹饪", "cooking", "中文", "英文"),
            ("调味", "seasoning", "中文", "英文"),
            ("甜点", "dessert", "中文", "英文"),
            ("饮料", "beverage", "中文", "英文"),
            ("快餐", "fast food", "中文", "英文"),
            ("外卖", "takeout", "中文", "英文"),
            ("restaurant", "餐厅", "英文", "中文"),
            ("chef", "厨师", "英文", "中文"),
            ("menu", "菜单", "英文", "中文"),
            ("ingredient", "食材", "英文", "中文"),
            ("cooking", "烹饪", "英文", "中文"),
            ("seasoning", "调味", "英文", "中文"),
            ("dessert", "甜点", "英文", "中文"),
            ("beverage", "饮料", "英文", "中文"),
            ("fast food", "快餐", "英文", "中文"),
            ("takeout", "外卖", "英文", "中文"),

            // 服装领域术语词汇
            ("服装", "clothing", "中文", "英文"),
            ("时尚", "fashion", "中文", "英文"),
            ("设计师", "designer", "中文", "英文"),
            ("面料", "fabric", "中文", "英文"),
            ("款式", "style", "中文", "英文"),
            ("品牌", "brand", "中文", "英文"),
            ("模特", "model", "中文", "英文"),
            ("走秀", "fashion show", "中文", "英文"),
            ("定制", "customization", "中文", "英文"),
            ("clothing", "服装", "英文", "中文"),
            ("fashion", "时尚", "英文", "中文"),
            ("designer", "设计师", "英文", "中文"),
            ("fabric", "面料", "英文", "中文"),
            ("style", "款式", "英文", "中文"),
            ("brand", "品牌", "英文", "中文"),
            ("model", "模特", "英文", "中文"),
            ("fashion show", "走秀", "英文", "中文"),
            ("customization", "定制", "英文", "中文"),

            // 房地产领域术语词汇
            ("房地产", "real estate", "中文", "英文"),
            ("开发商", "developer", "中文", "英文"),
            ("物业", "property", "中文", "英文"),
            ("小区", "community", "中文", "英文"),
            ("户型", "layout", "中文", "英文"),
            ("装修", "renovation", "中文", "英文"),
            ("物业管理", "property management", "中文", "英文"),
            ("real estate", "房地产", "英文", "中文"),
            ("developer", "开发商", "英文", "中文"),
            ("property", "物业", "英文", "中文"),
            ("community", "小区", "英文", "中文"),
            ("layout", "户型", "英文", "中文"),
            ("renovation", "装修", "英文", "中文"),
            ("property management", "物业管理", "英文", "中文"),

            // 媒体领域术语词汇
            ("媒体", "media", "中文", "英文"),
            ("新闻", "news", "中文", "英文"),
            ("记者", "journalist", "中文", "英文"),
            ("编辑", "editor", "中文", "英文"),
            ("出版", "publishing", "中文", "英文"),
            ("广播", "broadcasting", "中文", "英文"),
            ("电视", "television", "中文", "英文"),
            ("电影", "movie", "中文", "英文"),
            ("演员", "actor", "中文", "英文"),
            ("导演", "director", "中文", "英文"),
            ("制片人", "producer", "中文", "英文"),
            ("media", "媒体", "英文", "中文"),
            ("news", "新闻", "英文", "中文"),
            ("journalist", "记者", "英文", "中文"),
            ("editor", "编辑", "英文", "中文"),
            ("publishing", "出版", "英文", "中文"),
            ("broadcasting", "广播", "英文", "中文"),
            ("television", "电视", "英文", "中文"),
            ("movie", "电影", "英文", "中文"),
            ("actor", "演员", "英文", "中文"),
            ("director", "导演", "英文", "中文"),
            ("producer", "制片人", "英文", "中文"),

            // 体育领域术语词汇
            ("体育", "sports", "中文", "英文"),
            ("运动员", "athlete", "中文", "英文"),
            ("教练", "coach", "中文", "英文"),
            ("比赛", "competition", "中文", "英文"),
            ("训练", "training", "中文", "英文"),
            ("足球", "football", "中文", "英文"),
            ("篮球", "basketball", "中文", "英文"),
            ("网球", "tennis", "中文", "英文"),
            ("游泳", "swimming", "中文", "英文"),
            ("跑步", "running", "中文", "英文"),
            ("健身房", "gym", "中文", "英文"),
            ("sports", "体育", "英文", "中文"),
            ("athlete", "运动员", "英文", "中文"),
            ("coach", "教练", "英文", "中文"),
            ("competition", "比赛", "英文", "中文"),
            ("training", "训练", "英文", "中文"),
            ("football", "足球", "英文", "中文"),
            ("basketball", "篮球", "英文", "中文"),
            ("tennis", "网球", "英文", "中文"),
            ("swimming", "游泳", "英文", "中文"),
            ("running", "跑步", "英文", "中文"),
            ("gym", "健身房", "英文", "中文"),

            // 艺术领域术语词汇
            ("艺术", "art", "中文", "英文"),
            ("设计", "design", "中文", "英文"),
            ("画家", "painter", "中文", "英文"),
            ("雕塑家", "sculptor", "中文", "英文"),
            ("摄影师", "photographer", "中文", "英文"),
            ("音乐家", "musician", "中文", "英文"),
            ("作曲家", "composer", "中文", "英文"),
            ("舞蹈", "dance", "中文", "英文"),
            ("戏剧", "drama", "中文", "英文"),
            ("画廊", "gallery", "中文", "英文"),
            ("博物馆", "museum", "中文", "英文"),
            ("art", "艺术", "英文", "中文"),
            ("design", "设计", "英文", "中文"),
            ("painter", "画家", "英文", "中文"),
            ("sculptor", "雕塑家", "英文", "中文"),
            ("photographer", "摄影师", "英文", "中文"),
            ("musician", "音乐家", "英文", "中文"),
            ("composer", "作曲家", "英文", "中文"),
            ("dance", "舞蹈", "英文", "中文"),
            ("drama", "戏剧", "英文", "中文"),
            ("gallery", "画廊", "英文", "中文"),
            ("museum", "博物馆", "英文", "中文"),

            // 军事领域术语词汇
            ("军事", "military", "中文", "英文"),
            ("军队", "army", "中文", "英文"),
            ("士兵", "soldier", "中文", "英文"),
            ("军官", "officer", "中文", "英文"),
            ("武器", "weapon", "中文", "英文"),
            ("坦克", "tank", "中文", "英文"),
            ("军舰", "warship", "中文", "英文"),
            ("战斗机", "fighter jet", "中文", "英文"),
            ("雷达", "radar", "中文", "英文"),
            ("导弹", "missile", "中文", "英文"),
            ("military", "军事", "英文", "中文"),
            ("army", "军队", "英文", "中文"),
            ("soldier", "士兵", "英文", "中文"),
            ("officer", "军官", "英文", "中文"),
            ("weapon", "武器", "英文", "中文"),
            ("tank", "坦克", "英文", "中文"),
            ("warship", "军舰", "英文", "中文"),
            ("fighter jet", "战斗机", "英文", "中文"),
            ("radar", "雷达", "英文", "中文"),
            ("missile", "导弹", "英文", "中文"),

            // 太空探索领域术语词汇
            ("太空", "space", "中文", "英文"),
            ("宇航员", "astronaut", "中文", "英文"),
            ("空间站", "space station", "中文", "英文"),
            ("探测器", "probe", "中文", "英文"),
            ("轨道", "orbit", "中文", "英文"),
            ("重力", "gravity", "中文", "英文"),
            ("失重", "weightlessness", "中文", "英文"),
            ("space", "太空", "英文", "中文"),
            ("astronaut", "宇航员", "英文", "中文"),
            ("space station", "空间站", "英文", "中文"),
            ("probe", "探测器", "英文", "中文"),
            ("gravity", "重力", "英文", "中文"),
            ("weightlessness", "失重", "英文", "中文")
        };

        // The built-in pairs are appended in listed order. That order decides which duplicate wins
        // and the order in which the partial pass tries entries.
        foreach (var (source, target, sourceLang, targetLang) in defaultEntries)
        {
            // Creation times are back-dated by a random 1 to 29 days, since the upper bound of
            // Random.Next is exclusive. This only affects sort order in listings and search.
            entries.Add(new DictionaryEntry
            {
                SourceText = source,
                TargetText = target,
                SourceLanguage = sourceLang,
                TargetLanguage = targetLang,
                CreatedTime = DateTime.Now.AddDays(-Random.Shared.Next(1, 30)),
                UseCount = 0
            });
        }

        // 添加行业术语词汇
        var industryTerms = IndustryTerms.GetIndustryTerms();
        // Industry terms are appended after the built-in pairs, so for any key both lists share,
        // the built-in entry wins lookups.
        foreach (var (source, target, sourceLang, targetLang) in industryTerms)
        {
            // Uses the same 1 to 29 day back-dating, so in listings the two groups interleave by
            // date rather than staying in blocks.
            entries.Add(new DictionaryEntry
            {
                SourceText = source,
                TargetText = target,
                SourceLanguage = sourceLang,
                TargetLanguage = targetLang,
                CreatedTime = DateTime.Now.AddDays(-Random.Shared.Next(1, 30)),
                UseCount = 0
            });
        }

        // A single save covers both groups, unlike AddEntry, which saves once per call. The save
        // is skipped when fileUnreadable is set.
        SaveDictionary();
    }

    /// <summary>
    /// 更新已存在的词库（添加缺失的词条）
    /// </summary>
    private void UpdateExistingDictionary()
    {
        // 检查是否已经包含新添加的词条
        var hasNewEntries = entries.Any(e => 
            e.SourceText == "Good morning" || 
            e.SourceText == "Good afternoon" ||
            e.SourceText == "早上好" ||
            e.SourceText == "下午好");
        
        // The probe compares SourceText with case-sensitive == and ignores the language labels.
        // Any one of these four phrases under any language pair therefore skips the whole top-up,
        // even a user entry translating "Good morning" into some other language.
        if (hasNewEntries)
            return;

        // 添加新的打招呼词条
        var newEntries = new List<(string source, string target, string sourceLang, string targetLang)>
        {
            // 问候语
            ("Good morning", "早上好", "英文", "中文"),
            ("Good afternoon", "下午好", "英文", "中文"),
            ("Good evening", "晚上好", "英文", "中文"),
            ("Good night", "晚安", "英文", "中文"),
            ("Have a good day", "祝你今天愉快", "英文", "中文"),
            ("Take care", "保重", "英文", "中文"),
            ("See you soon", "很快再见", "英文", "中文"),
            ("Welcome back", "欢迎回来", "英文", "中文"),
            ("Long time no see", "好久不见", "英文", "中文"),
            ("How's it going?", "怎么样？", "英文", "中文"),
            ("What's up?", "最近怎样？", "英文", "中文"),
            ("Thank you very much", "非常感谢", "英文", "中文"),
            ("No problem", "没问题", "英文", "中文"),
            ("It's okay", "没关系", "英文", "中文"),
            ("Of course", "当然", "英文", "中文"),
            ("Good luck", "祝你好运", "英文", "中文"),
            ("Congratulations", "恭喜", "英文", "中文"),
            ("Have a nice weekend", "周末愉快", "英文", "中文"),
            
            ("早上好", "Good morning", "中文", "英文"),
            ("下午好", "Good afternoon", "中文", "英文"),
            ("晚上好", "Good evening", "中文", "英文"),
            ("晚安", "Good night", "中文", "英文"),
            ("保重", "Take care", "中文", "英文"),
            ("很快再见", "See you soon", "中文", "英文"),
            ("欢迎回来", "Welcome back", "中文", "英文"),
            ("好久不见", "Long time no see", "中文", "英文"),
            ("怎么样？", "How's it going?", "中文", "英文"),
            ("最近怎样？", "What's up?", "中文", "英文"),
            ("非常感谢", "Thank you very much", "中文", "英文"),
            ("没问题", "No problem", "中文", "英文"),
            ("没关系", "It's okay", "中文", "英文"),
            ("当然", "Of course", "中文", "英文"),
            ("祝你好运", "Good luck", "中文", "英文"),
            ("恭喜", "Congratulations", "中文", "英文"),
            ("周末愉快", "Have a nice weekend", "中文", "英文")
        };

        // Each greeting is added only when no entry has that exact source text for the same
        // language pair, comparing without case and without trimming. The target text of an
        // existing entry is never replaced here.
        foreach (var (source, target, sourceLang, targetLang) in newEntries)
        {
            // 检查是否已存在
            var exists = entries.Any(e => 
                e.SourceText.Equals(source, StringComparison.OrdinalIgnoreCase) &&
                e.SourceLanguage.Equals(sourceLang, StringComparison.OrdinalIgnoreCase) &&
                e.TargetLanguage.Equals(targetLang, StringComparison.OrdinalIgnoreCase));
            
            if (!exists)
            {
                // Back-dated by a random 1 to 6 days, since the upper bound is exclusive. Among
                // unused entries, these usually sort ahead of seed entries dated up to 29 days
                // back.
                entries.Add(new DictionaryEntry
                {
                    SourceText = source,
                    TargetText = target,
                    SourceLanguage = sourceLang,
                    TargetLanguage = targetLang,
                    CreatedTime = DateTime.Now.AddDays(-Random.Shared.Next(1, 7)),
                    UseCount = 0
                });
            }
        }

        // Saves even when every greeting was already present. Because this runs in the
        // constructor, opening an older file that lacks the four probe phrases rewrites it at
        // start-up.
        SaveDictionary();
    }
}
