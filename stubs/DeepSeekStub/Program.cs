// Stand-in for the DeepSeek chat API, for running and testing the translator on a machine that
// cannot reach api.deepseek.com. It is not the real service: it answers each chat request with the
// last user message marked as its own answer, so the translator's request, key and reply handling
// can be exercised end to end.
//
// Usage: dotnet run --project stubs/DeepSeekStub -- http://127.0.0.1:5005/ KEY
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace DeepSeekStub;

public static class DeepSeekStubServer
{
    public const string AnswerPrefix = "[DeepSeek stand-in] ";

    public static void Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: DeepSeekStub <prefix, e.g. http://127.0.0.1:5005/> <api key>");
            Environment.Exit(2);
        }
        using var listener = Start(args[0], args[1]);
        Console.WriteLine($"DeepSeek stand-in listening on {args[0]}; Ctrl+C stops it.");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Serves the stand-in on the prefix until the returned listener is stopped.</summary>
    public static HttpListener Start(string prefix, string apiKey)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) when (!listener.IsListening) { return; }
                _ = Task.Run(() => Handle(context, apiKey));
            }
        });
        return listener;
    }

    private static void Handle(HttpListenerContext context, string apiKey)
    {
        var request = context.Request;
        var (status, reply) = Answer(request, apiKey);
        var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static (int, JsonNode) Answer(HttpListenerRequest request, string apiKey)
    {
        if (request.HttpMethod != "POST" || !request.Url!.AbsolutePath.EndsWith("/chat/completions"))
            return (404, Error("not found"));
        if (request.Headers["Authorization"] != $"Bearer {apiKey}")
            return (401, Error("invalid api key"));

        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            body = reader.ReadToEnd();

        string? text = null;
        try
        {
            var messages = JsonNode.Parse(body)?["messages"]?.AsArray();
            text = messages?.LastOrDefault(m => (string?)m?["role"] == "user")?["content"]?.GetValue<string>();
        }
        catch (Exception)
        {
            // not JSON, or not shaped as a chat request
        }
        if (text == null)
            return (400, Error("not a chat completion request"));

        return (200, new JsonObject
        {
            ["object"] = "chat.completion",
            ["model"] = "deepseek-chat",
            ["choices"] = new JsonArray(new JsonObject
            {
                ["index"] = 0,
                ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = AnswerPrefix + text },
                ["finish_reason"] = "stop"
            })
        });
    }

    private static JsonNode Error(string message)
    {
        return new JsonObject { ["error"] = new JsonObject { ["message"] = message } };
    }
}
