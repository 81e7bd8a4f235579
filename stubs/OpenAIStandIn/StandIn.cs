// Stands in for the OpenAI REST API (/v1/models, /v1/chat/completions, /v1/embeddings).
// Answers are computed from the request: classification and entity prompts are answered from the
// document's words, other chats echo the user (or the document's first sentence); embeddings are
// word-hash vectors, so texts sharing words are near. A key other than ApiKey gets 401 as the real API.
// When tools are offered, the answer is a tool call (see ToolCall); a "### USER CONDITION:" prompt gets
// the condition back as the C# code block asked for. An element-finding prompt ("id | type | text" lines and a
// description) gets the id of the element sharing the most words with the description, or nothing.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace OpenAIStandIn;

public static class StandIn
{
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var apiKey = app.Configuration["ApiKey"] ?? "sk-stand-in";

        app.Use(async (ctx, next) =>
        {
            var key = ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
            if (key == apiKey) { await next(); return; }
            ctx.Response.StatusCode = 401;
            await ctx.Response.WriteAsJsonAsync(new { error = new { message = $"Incorrect API key provided: {key}.", type = "invalid_request_error", param = (string?)null, code = "invalid_api_key" } });
        });

        app.MapGet("/v1/models", () => new
        {
            @object = "list",
            data = new[] { "gpt-3.5-turbo", "gpt-4", "gpt-4-32k", "text-embedding-ada-002" }.Select(id => new { id, @object = "model", owned_by = "stand-in" })
        });

        app.MapPost("/v1/chat/completions", (JsonObject req) =>
        {
            var messages = req["messages"]!.AsArray();
            var system = string.Join("\n", messages.Where(m => (string?)m!["role"] == "system").Select(m => (string?)m!["content"]));
            var user = (string?)messages.Last(m => (string?)m!["role"] == "user" && !((string?)m["content"] ?? "").StartsWith("[RETRIEVED"))!["content"] ?? "";
            var answer = Answer(system, user);
            // Retrieved passages in the history are the answer; a final assistant note (a function's
            // result) is continued with the text after "result:".
            var retrieved = messages.Select(m => Regex.Match((string?)m!["content"] ?? "", @"^\[RETRIEVED INFORMATION\] (.*) \[/RETRIEVED INFORMATION\]$", RegexOptions.Singleline)).FirstOrDefault(m => m.Success);
            if (retrieved != null) answer = retrieved.Groups[1].Value;
            if ((string?)messages.Last()!["role"] == "assistant")
                answer = Regex.Match((string?)messages.Last()!["content"] ?? "", @"result:\s*(.*?)\)?\.?\s*Final answer:?\s*$", RegexOptions.Singleline) is { Success: true } r ? r.Groups[1].Value : answer;
            var toolCalls = req["tools"] is JsonArray tools && tools.Count > 0 ? new[] { ToolCall(tools, user, answer) } : null;
            return new
            {
                id = "chatcmpl-" + Guid.NewGuid().ToString("N"), @object = "chat.completion", created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), model = (string?)req["model"],
                choices = new[] { new { index = 0, message = new { role = "assistant", content = toolCalls == null ? answer : null, tool_calls = toolCalls }, finish_reason = toolCalls == null ? "stop" : "tool_calls" } },
                usage = new { prompt_tokens = Words(system + user).Length, completion_tokens = Words(answer).Length, total_tokens = Words(system + user + " " + answer).Length }
            };
        });

        app.MapPost("/v1/embeddings", (JsonObject req) =>
        {
            var inputs = req["input"] is JsonArray a ? a.Select(x => (string?)x ?? "").ToList() : new List<string> { (string?)req["input"] ?? "" };
            return new
            {
                @object = "list", model = (string?)req["model"],
                data = inputs.Select((text, index) => new { @object = "embedding", index, embedding = Embed(text) }),
                usage = new { prompt_tokens = inputs.Sum(t => Words(t).Length), total_tokens = inputs.Sum(t => Words(t).Length) }
            };
        });
        return app;
    }

    private static string[] Words(string text) => Regex.Matches(text.ToLowerInvariant(), @"\w+").Select(m => m.Value).ToArray();

    private static string Answer(string system, string user)
    {
        var doc = Regex.Match(user, @"Document:\s*(.*?)\s*Result:\s*$", RegexOptions.Singleline) is { Success: true } m ? m.Groups[1].Value : user.Trim();
        var listed = Regex.Matches(system, @"^\d+\. ""(.+?)""\.(.*)$", RegexOptions.Multiline).Select(x => (Name: x.Groups[1].Value, Text: x.Groups[2].Value)).ToList();
        if (Regex.Match(user, @"### USER CONDITION: (.*?)\r?\n") is { Success: true } condition)
        {
            // Code-writing prompts (018): the condition is taken as the C# of the asked method.
            var head = user.Contains("resultOfUserCondition") ? "bool resultOfUserCondition = "
                : user.Contains("TransformDataTable") ? "DataTable TransformDataTable(DataTable dt) => " : "bool DataTableCheck(DataTable dt) => ";
            return $"```csharp\n{head}{condition.Groups[1].Value.Trim()};\n```";
        }
        if (system.Contains("You find the element of a web page"))
        {
            var request = Regex.Match(user, @"Elements:\n(.*)\nDescription: (.*)$", RegexOptions.Singleline);
            var described = Words(request.Groups[2].Value).ToHashSet();
            var best = Regex.Matches(request.Groups[1].Value, @"^(\S+) \| (.*)$", RegexOptions.Multiline)
                .Select(e => (Id: e.Groups[1].Value, Hits: Words(e.Groups[2].Value).Distinct().Count(described.Contains)))
                .OrderByDescending(e => e.Hits).FirstOrDefault();
            return best.Hits > 0 ? best.Id : "";
        }
        if (system.Contains("document classification"))
        {
            // The class whose name and description share the most words with the document.
            var docWords = Words(doc).ToHashSet();
            var best = listed.Select(c => (c.Name, Words(c.Name + " " + c.Text.Replace("Description:", "")).Distinct().ToArray()))
                .Select(c => (c.Name, Hits: c.Item2.Count(docWords.Contains), Total: c.Item2.Length))
                .OrderByDescending(c => c.Hits).First();
            return best.Hits == 0 ? "| 0" : $"{best.Name} | {100 * best.Hits / best.Total}";
        }
        if (system.Contains("recognizing entities"))
        {
            // "Name: value" lines of the document give the entity values.
            doc = Regex.Match(user, @"document:\s*(.*?)\s*Result:", RegexOptions.Singleline).Groups[1].Value;
            return string.Join("\n", listed.Select(e => $"{e.Name} | " + Regex.Match(doc, $@"{Regex.Escape(e.Name)}\s*:\s*(.*)", RegexOptions.IgnoreCase).Groups[1].Value.Trim()));
        }
        return user.Contains("Document:") ? doc.Split('.', 2)[0].Trim() + "." : user.Trim();
    }

    /// <summary>
    /// Calls the offered tool the user's text names (each argument is the word after its name in
    /// the text, else the whole text), or else the last tool offered with the answer as arguments.
    /// </summary>
    private static object ToolCall(JsonArray tools, string user, string answer)
    {
        var named = tools.Select(t => t!["function"]!).FirstOrDefault(f => user.Contains((string)f["name"]!, StringComparison.OrdinalIgnoreCase));
        var function = named ?? tools.Last()!["function"]!;
        var arguments = new JsonObject();
        foreach (var name in (function["parameters"]?["properties"] as JsonObject ?? new JsonObject()).Select(p => p.Key))
            arguments[name] = named == null ? answer
                : Regex.Match(user, $@"\b{Regex.Escape(name)}\W+(\w+)", RegexOptions.IgnoreCase) is { Success: true } m ? m.Groups[1].Value : user.Trim();
        return new { id = "call_" + Guid.NewGuid().ToString("N"), type = "function", function = new { name = (string?)function["name"], arguments = arguments.ToJsonString() } };
    }

    private static double[] Embed(string text)
    {
        var v = new double[64];
        foreach (var w in Words(text))
        {
            uint h = 2166136261;
            foreach (var c in w) h = (h ^ c) * 16777619;
            v[h % 64] += 1;
        }
        var norm = Math.Sqrt(v.Sum(x => x * x));
        return norm == 0 ? v : v.Select(x => x / norm).ToArray();
    }
}
