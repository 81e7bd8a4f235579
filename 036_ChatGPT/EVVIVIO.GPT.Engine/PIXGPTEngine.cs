using System.Text.Json;
using Betalgo.Ranul.OpenAI;
using Betalgo.Ranul.OpenAI.Builders;
using Betalgo.Ranul.OpenAI.Managers;
using Betalgo.Ranul.OpenAI.ObjectModels.RequestModels;
using Betalgo.Ranul.OpenAI.ObjectModels.ResponseModels;
using Betalgo.Ranul.OpenAI.ObjectModels.SharedModels;
using EVVIVIO.GPT.Engine.Core;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using EVVIVIO.GPT.Engine.Exceptions;
using GPT.Core;
using GPT.Core.Models;
using ChatMessage = EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage;
using Function = EVVIVIO.GPT.Engine.Core.Models.Functions.Function;

namespace EVVIVIO.GPT.Engine
{
    /// <summary>
    /// Chat engine of the AI chat and smart web activities over an OpenAI-compatible chat API:
    /// completes a chat history, lets the model choose one of the given functions (tool call), and
    /// finds or describes elements of a web page.
    /// </summary>
    public class PIXGPTEngine : ISmartEngine
    {
        private readonly OpenAIService _service;

        /// <summary>
        /// Address of the API (e.g. a local stand-in); null keeps the client's default. Read at
        /// construction; defaults to the OPENAI_BASE_URL environment variable.
        /// </summary>
        public static string? BaseDomain { get; set; } = Environment.GetEnvironmentVariable("OPENAI_BASE_URL");

        public PIXGPTEngine(string apiKey, string model = "gpt-4")
        {
            var options = new OpenAIOptions { ApiKey = apiKey, DefaultModelId = model };
            if (!string.IsNullOrEmpty(BaseDomain)) options.BaseDomain = BaseDomain;
            options.Validate();
            _service = new OpenAIService(options);
        }

        public async Task<string> CompleteChat(List<ChatMessage> history, GPTQueryOptions options, CancellationToken cancellationToken = default)
        {
            var result = await Send(history, options, null, cancellationToken);
            return result.Choices.First().Message.Content;
        }

        /// <summary>
        /// Offers the functions as tools the model must choose from and returns the first call it
        /// makes; argument values that are not strings are kept as their JSON text.
        /// </summary>
        public async Task<SelectedFunction> SelectFunction(List<ChatMessage> history, List<Function> functions, CancellationToken cancellationToken = default)
        {
            var tools = functions.Select(f =>
            {
                var builder = new FunctionDefinitionBuilder(f.Name, f.Description);
                foreach (var argument in f.Arguments ?? new List<FunctionArgument>())
                    builder.AddParameter(argument.Name, new PropertyDefinition { Type = JsonType(argument.Type), Description = argument.Description }, argument.IsRequired);
                return ToolDefinition.DefineFunction(builder.Validate().Build());
            }).ToList();

            var result = await Send(history, new GPTQueryOptions { Temperature = 0 }, tools, cancellationToken);
            var call = result.Choices.First().Message.ToolCalls?.FirstOrDefault()?.FunctionCall
                       ?? throw new GPTEngineException("The model did not call a function.");
            var arguments = string.IsNullOrWhiteSpace(call.Arguments)
                ? new Dictionary<string, JsonElement>()
                : JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(call.Arguments);
            return new SelectedFunction
            {
                Function = call.Name,
                Arguments = arguments.ToDictionary(x => x.Key, x => x.Value.ValueKind == JsonValueKind.String ? x.Value.GetString() : x.Value.GetRawText())
            };
        }

        /// <summary>The id of the element the description names, or an empty string.</summary>
        public Task<string> FindClickableElement(HtmlElement[] elements, string description, CancellationToken cancellationToken = default) =>
            FindElement(elements, description, cancellationToken);

        /// <summary>As FindClickableElement, among the elements that take input only.</summary>
        public Task<string> FindInputElement(HtmlElement[] elements, string description, CancellationToken cancellationToken = default) =>
            FindElement(elements.Where(e => InputTypes.Contains(e.Type ?? "", StringComparer.OrdinalIgnoreCase)).ToArray(), description, cancellationToken);

        /// <summary>A short description of the element by which it can be found again among the others.</summary>
        public Task<string> DescribeHTMLElement(HtmlElement element, HtmlElement[] others, CancellationToken cancellationToken = default) =>
            Complete("You describe an element of a web page in a few words (its purpose and text) so that it can be told apart from the other elements. Answer with the description only.",
                $"Element: {Line(element)}\nOther elements:\n{string.Join("\n", others.Select(Line))}", cancellationToken);

        private static readonly string[] InputTypes = { "input", "textarea", "select" };

        private async Task<string> FindElement(HtmlElement[] elements, string description, CancellationToken cancellationToken)
        {
            var answer = (await Complete("You find the element of a web page that a description names. Each line is: id | type | text. Answer with the id only, or with nothing if no element fits.",
                $"Elements:\n{string.Join("\n", elements.Select(Line))}\nDescription: {description}", cancellationToken)).Trim();
            return elements.Any(e => e.Id == answer) ? answer : string.Empty;
        }

        private static string Line(HtmlElement e) => $"{e.Id} | {e.Type} | {e.Text}";

        private async Task<string> Complete(string system, string user, CancellationToken cancellationToken) =>
            await CompleteChat(new List<ChatMessage> { ChatMessage.CreateSystemMessage(system), ChatMessage.CreateUserMessage(user) }, new GPTQueryOptions { Temperature = 0 }, cancellationToken);

        public async Task<bool> IsConnectionEstablished(CancellationToken cancellationToken = default)
        {
            try
            {
                return (await _service.ListModel(cancellationToken)).Successful;
            }
            catch
            {
                return false;
            }
        }

        private async Task<ChatCompletionCreateResponse> Send(List<ChatMessage> history, GPTQueryOptions options, List<ToolDefinition>? tools, CancellationToken cancellationToken)
        {
            var result = await _service.ChatCompletion.CreateCompletion(new ChatCompletionCreateRequest
            {
                Messages = history.Select(m => new Betalgo.Ranul.OpenAI.ObjectModels.RequestModels.ChatMessage(m.Role, m.Content)).ToList(),
                Tools = tools,
                ToolChoice = tools == null ? null : ToolChoice.Required,
                TopP = options.TopP,
                MaxTokens = options.MaxTokens,
                Temperature = options.Temperature
            }, cancellationToken: cancellationToken);

            if (result.Successful) return result;
            throw new Exception(result.Error == null ? "Unknown Error" : $"{result.Error.Code}: {result.Error.Message}");
        }

        /// <summary>JSON schema type of a .NET type name; unknown types are sent as strings.</summary>
        private static string JsonType(string? type) => System.Type.GetType(type ?? "") switch
        {
            { } t when t == typeof(bool) => "boolean",
            { } t when t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte) => "integer",
            { } t when t == typeof(double) || t == typeof(float) || t == typeof(decimal) => "number",
            _ => "string"
        };
    }
}
