using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TelteNia;

/// <summary>
/// AI 翻译 - 调用 DeepSeek 聊天接口（地址和密钥来自 settings.json）
/// </summary>
public class DeepSeekTranslator
{
    // 与 SettingsWindow.GetCurrentApiKey 使用的默认密钥相同
    private const string DEFAULT_DEEPSEEK_KEY = "你的默认key";

    private readonly HttpClient httpClient;

    public DeepSeekTranslator()
    {
        httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }

    /// <summary>
    /// 翻译文本。错误信息包含 "网络"、"API" 或 "超时"，MainWindow 据此选择提示文字。
    /// </summary>
    public async Task<string> TranslateAsync(string text, string sourceLanguage, string targetLanguage)
    {
        // 每次调用都重新读取设置，首选项中保存的密钥无需重启即可生效
        var settings = Settings.LoadSettings();
        var apiKey = string.IsNullOrWhiteSpace(settings.UserApiKey) ? DEFAULT_DEEPSEEK_KEY : settings.UserApiKey;

        var systemPrompt = sourceLanguage == "自动检测"
            ? $"你是翻译助手。请自动检测用户文本的语言，并将其翻译成{targetLanguage}。只回答译文，不要任何解释。"
            : $"你是翻译助手。请将用户文本从{sourceLanguage}翻译成{targetLanguage}。只回答译文，不要任何解释。";
        var body = JsonSerializer.Serialize(new
        {
            model = "deepseek-chat",
            messages = new[]
            {
                new { role = "system", content = systemPrompt },
                new { role = "user", content = text }
            }
        });

        using var request = new HttpRequestMessage(HttpMethod.Post, settings.ApiEndpoint)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json")
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);

        HttpResponseMessage response;
        string reply;
        try
        {
            response = await httpClient.SendAsync(request);
            reply = await response.Content.ReadAsStringAsync();
        }
        catch (HttpRequestException ex)
        {
            throw new Exception($"网络连接失败：{ex.Message}", ex);
        }
        catch (TaskCanceledException ex)
        {
            throw new Exception("请求超时", ex);
        }

        if (!response.IsSuccessStatusCode)
            throw new Exception($"API请求失败：HTTP {(int)response.StatusCode} {response.StatusCode}");

        string content = null;
        try
        {
            content = JsonNode.Parse(reply)?["choices"]?[0]?["message"]?["content"]?.GetValue<string>();
        }
        catch (Exception)
        {
            // 不是聊天接口格式的回复，按无内容处理
        }
        if (string.IsNullOrWhiteSpace(content))
            throw new Exception($"API返回内容为空：HTTP {(int)response.StatusCode}");

        return content.Trim();
    }
}
