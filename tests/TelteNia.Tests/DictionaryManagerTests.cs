using Xunit;

namespace TelteNia.Tests;

public class DictionaryManagerTests : TempHome
{
    // The seeded glossary holds only 英文/中文 pairs, so these languages see just the test's entries.
    private const string Ja = "日文", Zh = "中文";

    [Fact]
    public void ExactMatchIgnoresCaseAndOuterSpacesAndItsUseCountIsSaved()
    {
        new DictionaryManager().AddEntry("Quantum flux", "量子通量", Ja, Zh);

        Assert.Equal("量子通量", new DictionaryManager().FindTranslation("  quantum FLUX ", Ja, Zh));

        var entry = new DictionaryManager().GetAllEntries().Single(e => e.SourceText == "Quantum flux");
        Assert.Equal(1, entry.UseCount);
    }

    [Fact]
    public void PartialMatchOnlyForAWholeWordInShortInputAndNoMatchGivesNull()
    {
        var glossary = new DictionaryManager();
        glossary.AddEntry("zyxwv", "测试", Ja, Zh);

        Assert.Equal("测试", glossary.FindTranslation("abc zyxwv def", Ja, Zh));
        Assert.Null(glossary.FindTranslation("abczyxwvdef", Ja, Zh));
        Assert.Null(glossary.FindTranslation("zyxwv" + new string('x', 46), Ja, Zh));
        Assert.Null(glossary.FindTranslation("nothing here", Ja, Zh));
        Assert.Null(glossary.FindTranslation("zyxwv", Zh, Ja));
    }

    [Fact]
    public void AddEntryUpdatesAnExistingKeyAndIgnoresABlankOne()
    {
        var glossary = new DictionaryManager();
        var count = glossary.GetStatistics().Count;

        glossary.AddEntry("key", "first", Ja, Zh);
        glossary.AddEntry(" KEY ", "second", Ja, Zh);
        glossary.AddEntry("  ", "blank", Ja, Zh);
        glossary.AddEntry("other", "", Ja, Zh);

        Assert.Equal(count + 1, glossary.GetStatistics().Count);
        Assert.Equal("second", glossary.FindTranslation("key", Ja, Zh));
    }

    [Fact]
    public void RemoveEntryRemovesOnceAndThenReportsNothingFound()
    {
        var glossary = new DictionaryManager();
        glossary.AddEntry("gone", "消失", Ja, Zh);

        Assert.True(glossary.RemoveEntry("gone", Ja, Zh));
        Assert.False(glossary.RemoveEntry("gone", Ja, Zh));
        Assert.Null(new DictionaryManager().FindTranslation("gone", Ja, Zh));
    }

    [Fact]
    public void SearchFindsAnEntryByEitherSide()
    {
        var glossary = new DictionaryManager();
        glossary.AddEntry("Zebra crossing", "斑马线", Ja, Zh);

        Assert.Contains(glossary.SearchEntries("zebra"), e => e.TargetText == "斑马线");
        Assert.Contains(glossary.SearchEntries("斑马"), e => e.SourceText == "Zebra crossing");
    }

    [Fact]
    public async Task ExportThenImportIntoAnotherGlossaryMerges()
    {
        var first = new DictionaryManager();
        first.AddEntry("shared", "从导出", Ja, Zh);
        first.AddEntry("exported only", "导出", Ja, Zh);
        var file = Path.Combine(Home, "export.json");
        Assert.True(await first.ExportDictionary(file));

        UseNewHome();
        var second = new DictionaryManager();
        second.AddEntry("shared", "本地", Ja, Zh);
        second.AddEntry("local only", "本地", Ja, Zh);
        var count = second.GetStatistics().Count;

        Assert.True(await second.ImportDictionary(file));

        Assert.Equal(count + 1, second.GetStatistics().Count);
        Assert.Equal("从导出", second.FindTranslation("shared", Ja, Zh));
        Assert.Equal("导出", second.FindTranslation("exported only", Ja, Zh));
        Assert.Equal("本地", second.FindTranslation("local only", Ja, Zh));
    }

    [Fact]
    public void StatisticsCountEntriesAndUses()
    {
        var glossary = new DictionaryManager();
        glossary.AddEntry("counted", "计数", Ja, Zh);
        glossary.FindTranslation("counted", Ja, Zh);
        glossary.FindTranslation("counted", Ja, Zh);

        var (count, usage) = glossary.GetStatistics();

        Assert.Equal(glossary.GetAllEntries().Count, count);
        Assert.Equal(2, usage);
    }

    [Fact]
    public void ACorruptGlossaryFileIsKeptAsBakAndReplacedByTheDefaults()
    {
        var file = Path.Combine(Home, "MibeTraTranslator", "dictionary.json");
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, "{ not json");

        var glossary = new DictionaryManager();

        Assert.Equal("你好", glossary.FindTranslation("Hello", "英文", "中文"));
        Assert.Equal("chamfer", glossary.FindTranslation("倒角", "中文", "英文"));
        Assert.Equal(glossary.GetStatistics().Count, new DictionaryManager().GetStatistics().Count);
        Assert.Equal("{ not json", File.ReadAllText(file + ".bak"));
    }
}
