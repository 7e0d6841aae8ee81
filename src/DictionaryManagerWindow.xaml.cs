/*
 * Shows the entries held by a caller-supplied DictionaryManager in a WPF grid, and lets the user
 * search, add, edit, delete, import and export them. Every change goes through the manager; the
 * grid is then reloaded from it and the statistics line refreshed, so the grid is rebound to a
 * fresh list rather than edited in place. Each outcome is reported in StatusText, and exceptions
 * from the manager calls wrapped in try blocks are shown there instead of being rethrown. Edit and
 * Delete are enabled only while a row is selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Microsoft.Win32;

namespace TelteNia
{
    public partial class DictionaryManagerWindow : Window
    {
        /// <summary>
        /// The manager is shared with the caller, so changes made here are visible to whoever
        /// passed it in.
        /// </summary>
        private readonly DictionaryManager dictionaryManager;
        /// <summary>
        /// This is the list bound as the grid's ItemsSource. Loads and searches replace it
        /// wholesale rather than changing it in place.
        /// </summary>
        private List<DictionaryEntry> currentEntries;

        public DictionaryManagerWindow(DictionaryManager manager)
        {
            InitializeComponent();
            dictionaryManager = manager;
            currentEntries = new List<DictionaryEntry>();
            
            // This must come after InitializeComponent, because the setup steps read and write
            // named controls from the XAML.
            InitializeWindow();
        }

        private void InitializeWindow()
        {
            // The entries are loaded before the button states are set. With a freshly bound grid,
            // Edit and Delete normally start disabled.
            LoadDictionaryEntries();
            UpdateStatistics();
            UpdateButtonStates();
        }

        private void LoadDictionaryEntries()
        {
            try
            {
                // If GetAllEntries throws, currentEntries and the grid keep their previous
                // contents and only the status text changes.
                currentEntries = dictionaryManager.GetAllEntries();
                DictionaryDataGrid.ItemsSource = currentEntries;
                StatusText.Text = $"已加载 {currentEntries.Count} 条词库记录";
            }
            catch (Exception ex)
            {
                StatusText.Text = $"加载词库失败: {ex.Message}";
            }
        }

        private void UpdateStatistics()
        {
            // This call sits outside any try block here, so an exception from GetStatistics
            // reaches the caller. From the constructor, that means the window fails to open.
            var (entryCount, totalUsage) = dictionaryManager.GetStatistics();
            StatisticsText.Text = $"词库统计: {entryCount} 条记录, 累计使用 {totalUsage} 次";
        }

        private void UpdateButtonStates()
        {
            bool hasSelection = DictionaryDataGrid.SelectedItem != null;
            EditButton.IsEnabled = hasSelection;
            DeleteButton.IsEnabled = hasSelection;
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs on every keystroke, so the manager is queried once per change to the box.
            PerformSearch();
        }

        private void PerformSearch()
        {
            try
            {
                // A null Text becomes an empty term. Surrounding spaces are trimmed before the
                // manager sees the term.
                string searchTerm = SearchTextBox.Text?.Trim() ?? "";
                var results = dictionaryManager.SearchEntries(searchTerm);
                currentEntries = results;
                DictionaryDataGrid.ItemsSource = currentEntries;
                
                // The message is chosen from the trimmed term, so a box holding only spaces
                // reports "show all" with whatever count the manager returned.
                if (string.IsNullOrEmpty(searchTerm))
                {
                    StatusText.Text = $"显示全部 {currentEntries.Count} 条记录";
                }
                else
                {
                    StatusText.Text = $"搜索到 {currentEntries.Count} 条匹配记录";
                }
            }
            catch (Exception ex)
            {
                StatusText.Text = $"搜索失败: {ex.Message}";
            }
        }

        private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // If the box was not already empty, this raises TextChanged and runs a search with an
            // empty term. LoadDictionaryEntries then reloads the entries and overwrites that
            // search's status message.
            SearchTextBox.Text = "";
            LoadDictionaryEntries();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            OpenAddEditDialog();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // The pattern match skips the dialog when nothing is selected or the selected item is
            // not a DictionaryEntry.
            if (DictionaryDataGrid.SelectedItem is DictionaryEntry selectedEntry)
            {
                OpenAddEditDialog(selectedEntry);
            }
        }

        private void OpenAddEditDialog(DictionaryEntry? entry = null)
        {
            try
            {
                // The selected entry is passed in for an edit, and null for a new entry.
                var dialog = new AddEditDictionaryDialog(entry);
                dialog.Owner = this;
                
                // ShowDialog returns a nullable bool, and only true counts. Cancelling or closing
                // the dialog leaves the dictionary unchanged.
                if (dialog.ShowDialog() == true)
                {
                    var result = dialog.Result;
                    if (result != null)
                    {
                        // 添加或更新词库条目
                        dictionaryManager.AddEntry(result.SourceText, result.TargetText, result.SourceLanguage, result.TargetLanguage);
                        // AddEntry files an edit under its new key. If the source text or a
                        // language changed, the entry under the old key is removed too, unless a
                        // blank text kept AddEntry from adding anything.
                        if (entry != null && !string.IsNullOrWhiteSpace(result.SourceText) && !string.IsNullOrWhiteSpace(result.TargetText) &&
                            !(string.Equals(entry.SourceText.Trim(), result.SourceText.Trim(), StringComparison.OrdinalIgnoreCase) && entry.SourceLanguage == result.SourceLanguage && entry.TargetLanguage == result.TargetLanguage))
                        {
                            // For example, editing "apple" to "Apple " with the same languages
                            // compares equal after trimming and ignoring case, so nothing is
                            // removed. Editing it to "pear" removes the "apple" entry.
                            dictionaryManager.RemoveEntry(entry.SourceText, entry.SourceLanguage, entry.TargetLanguage);
                        }
                        // The reload comes after both the add and the remove, so the grid reflects
                        // the two together.
                        LoadDictionaryEntries();
                        UpdateStatistics();
                        // The message depends only on whether an entry was passed in, not on what
                        // AddEntry actually did.
                        StatusText.Text = entry == null ? "词库条目已添加" : "词库条目已更新";
                    }
                }
            }
            catch (Exception ex)
            {
                StatusText.Text = $"操作失败: {ex.Message}";
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (DictionaryDataGrid.SelectedItem is DictionaryEntry selectedEntry)
            {
                // The confirmation shows both texts, and only a Yes answer goes on to remove the
                // entry.
                var result = CustomMessageBox.ShowQuestion(
                    $"确定要删除词库条目吗？\n\n原文: {selectedEntry.SourceText}\n译文: {selectedEntry.TargetText}", 
                    "确认删除");
                if (result == CustomMessageBoxResult.Yes)
                {
                    try
                    {
                        // A false return means the manager found nothing under that source text
                        // and language pair; the grid is then left as it is.
                        bool success = dictionaryManager.RemoveEntry(selectedEntry.SourceText, selectedEntry.SourceLanguage, selectedEntry.TargetLanguage);
                        if (success)
                        {
                            LoadDictionaryEntries();
                            UpdateStatistics();
                            StatusText.Text = "词库条目已删除";
                        }
                        else
                        {
                            StatusText.Text = "删除失败，未找到对应条目";
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusText.Text = $"删除失败: {ex.Message}";
                    }
                }
            }
        }

        /// <summary>
        /// The handler is async void, so the try block here is what catches errors thrown after the
        /// await.
        /// </summary>
        private async void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "导入词库文件",
                Filter = "JSON文件 (*.json)|*.json|所有文件 (*.*)|*.*",
                DefaultExt = "json"
            };
            
            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // The progress text is set before the await, so it stays visible while the
                    // import runs.
                    StatusText.Text = "正在导入词库...";
                    bool success = await dictionaryManager.ImportDictionary(openFileDialog.FileName);
                    
                    if (success)
                    {
                        LoadDictionaryEntries();
                        UpdateStatistics();
                        StatusText.Text = "词库导入成功";
                    }
                    else
                    {
                        // A false return is reported to the user as a file-format problem.
                        StatusText.Text = "词库导入失败，请检查文件格式";
                    }
                }
                catch (Exception ex)
                {
                    StatusText.Text = $"导入失败: {ex.Message}";
                }
            }
        }

        private async void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // The suggested file name embeds the current local time down to the second, in
            // yyyyMMdd_HHmmss form, so repeated exports get distinct names.
            var saveFileDialog = new SaveFileDialog
            {
                Title = "导出词库文件",
                Filter = "JSON文件 (*.json)|*.json|所有文件 (*.*)|*.*",
                DefaultExt = "json",
                FileName = $"词库备份_{DateTime.Now:yyyyMMdd_HHmmss}.json"
            };
            
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    StatusText.Text = "正在导出词库...";
                    // Exporting does not change the entries, so nothing is reloaded afterwards.
                    bool success = await dictionaryManager.ExportDictionary(saveFileDialog.FileName);
                    
                    if (success)
                    {
                        StatusText.Text = $"词库已导出到: {saveFileDialog.FileName}";
                    }
                    else
                    {
                        StatusText.Text = "词库导出失败";
                    }
                }
                catch (Exception ex)
                {
                    StatusText.Text = $"导出失败: {ex.Message}";
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DictionaryDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes, including those caused by rebinding the grid, re-evaluate which
            // buttons are enabled.
            UpdateButtonStates();
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press starts a drag of the window.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
