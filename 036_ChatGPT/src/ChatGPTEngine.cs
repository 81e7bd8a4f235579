/*
 * Wraps an OpenAI chat and embeddings client behind the IGPTEngine, IEmbeddingEngine and
 * ISmartEngine interfaces. The constructor builds one OpenAIService from the API key, the chosen
 * Model and the optional static BaseDomain, and every later call goes through that instance.
 * Entity extraction, summarization and classification each build a system prompt and a user prompt
 * and send them through CompleteQuery. Extraction and classification then parse the pipe-delimited
 * reply back into typed results. Embeddings skip the chat path and call the embedding endpoint
 * directly.
 */
using Embeddings;
using GPT.Core;
using GPT.Core.Models;
using Betalgo.Ranul.OpenAI;
using Betalgo.Ranul.OpenAI.Managers;
using Betalgo.Ranul.OpenAI.ObjectModels;
using Betalgo.Ranul.OpenAI.ObjectModels.RequestModels;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using static ChatGPT.ChatGPTModels;

namespace ChatGPT;

[DataContract]
public class ChatGPTEngine : IGPTEngine, IEmbeddingEngine, ISmartEngine
{

    /// <summary>
    /// Marked so the key stays out of data-contract serialization of the engine.
    /// </summary>
    [IgnoreDataMember] private SecureString _apiKeySecureString;

    private OpenAIService _openAIService;

    public Model Model { get; set; }

    /// <summary>
    /// Address of the OpenAI API (e.g. a local stand-in); null keeps the client's default. Read at
    /// construction; defaults to the OPENAI_BASE_URL environment variable.
    /// </summary>
    public static string? BaseDomain { get; set; } = Environment.GetEnvironmentVariable("OPENAI_BASE_URL");
    
    /// <summary>
    /// Changing Model or BaseDomain after this point does not affect the service, because both are
    /// copied into the options only here.
    /// </summary>
    public ChatGPTEngine(SecureString apiKeySecureString, Model model)
    {
        _apiKeySecureString = apiKeySecureString;
        Model = model;
        
        var openAIOptions = new OpenAIOptions
        {
            ApiKey = new NetworkCredential("", _apiKeySecureString).Password,
            DefaultModelId = Model.EnumToString()
        };
        if (!string.IsNullOrEmpty(BaseDomain)) openAIOptions.BaseDomain = BaseDomain;

        // Validation runs before the service is created, so bad options fail in the constructor
        // rather than on the first request.
        openAIOptions.Validate();
        
        _openAIService = new OpenAIService(openAIOptions);
    }

    /// <summary>
    /// Wraps the plain key into a SecureString only for the main constructor to unwrap it again.
    /// </summary>
    public ChatGPTEngine(string apiKey, Model model) : this(new NetworkCredential("", apiKey).SecurePassword, model)
    {
    }

    /// <summary>
    /// The request names no model, so the completion relies on the DefaultModelId set in the
    /// constructor. The system message, when present, is added before the user message.
    /// </summary>
    public async Task<string> CompleteQuery(string query, GPTQueryOptions options, string? systemContext = null, CancellationToken cancellationToken = default)
    {
        var messages = new List<ChatMessage>();
        if (!string.IsNullOrEmpty(systemContext))
            messages.Add(ChatMessage.FromSystem(systemContext));

        messages.Add(ChatMessage.FromUser(query));
        
        // options
        var completionResult = await _openAIService.ChatCompletion.CreateCompletion(new ChatCompletionCreateRequest
        {
            Messages = messages,
            TopP = options.TopP,
            MaxTokens = options.MaxTokens,
            Temperature = options.Temperature
        }, cancellationToken: cancellationToken);

        if (completionResult.Successful)
        {
            // Only the first choice is returned; any other choices are ignored.
            return completionResult.Choices.First().Message.Content;
        }

        // A failed result with no error details still throws, so callers always get either content
        // or an exception.
        if (completionResult.Error == null)
        {
            throw new Exception("Unknown Error");
        }

        throw new Exception($"{completionResult.Error.Code}: {completionResult.Error.Message}");
    }

    public async Task<bool> IsConnectionEstablished(CancellationToken cancellationToken = default)
    {
        // Any exception from the model-list probe, including cancellation, is reported as false
        // instead of being thrown.
        if (_openAIService == null)
        {
            return false;
        }

        try
        {
            var response = await _openAIService.ListModel(cancellationToken);

            return response.Successful;
        }
        catch
        {
            return false;
        }
    }
    
    /// <summary>
    /// Numbers only entries with non-blank keys. For example, {"Name":"person","Date":""} gives "1.
    /// \"Name\". : person" and "2. \"Date\". : no description" on separate lines.
    /// </summary>
    private string BuildEntitiesString(Dictionary<string, string> entitites)
    {
        var i = 1;
        var sb = new StringBuilder();
        foreach (var entity in entitites.Where(x => !string.IsNullOrWhiteSpace(x.Key)))
        {
            sb.Append($"{i}. \"{entity.Key}\".");
            if (!string.IsNullOrEmpty(entity.Value)) sb.Append($" : {entity.Value}");
            else sb.Append(" : no description");
            sb.AppendLine();
            i++;
        }
        return sb.ToString().Trim();
    }

    public async Task<Dictionary<string, string>> ExtractEntitiesFromText(string text, Dictionary<string, string> entitites, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(text)) throw new ArgumentException(nameof(text));
        if (entitites == null || entitites.Count == 0) throw new ArgumentException("Entities can't be empty!"); 
        
        var entitiesList = BuildEntitiesString(entitites);

        var systemContext =
            @$"
You are a system for recognizing entities from text. 
Your goal is to get the entities from the document. 
The result should be displayed as a table in csv format, without column names, with delimeter '|'. First column in result is entity name from list, second column is founded value. 
Entity names in the result must exactly match the entity names in the source list.
Result must not be more than {entitites.Count} lines. One line for each entity.
List of entities to search with description: 
{entitiesList}

Result must be in format:
Name of entity | Entity value

";
            
        var query = @$"
All document or selected parts of document: 
{text}

Result:
";

        // Temperature 0 keeps the reply as repeatable as the API allows, which helps the
        // line-based parsing below.
        var options = new GPTQueryOptions()
        {
            Temperature = 0.0f
        };
        
        var response = await CompleteQuery(query, options, systemContext, cancellationToken);

        var dictResult = new Dictionary<string, string>();
        // Each reply line is split at its first '|'. For example, "\"Name\" | John" becomes key
        // Name and value John. Any later '|' characters stay in the value, lines without '|' are
        // skipped, and a repeated name keeps the last value.
        using var reader = new StringReader(response.Trim());
        while (true)
        {
            var line = await reader.ReadLineAsync();
            if (line == null) break;

            var splitterIdx = line.IndexOf('|');
            if (splitterIdx < 0) continue;
            dictResult[line.Substring(0, splitterIdx).Trim().Trim('\"')] = line.Substring(splitterIdx + 1).Trim();
        }
        
        return dictResult;
    }

    /// <summary>
    /// An empty questions string selects the plain summary prompt; otherwise the prompt asks for
    /// answers to those questions. The user prompt is the same in both cases, and default query
    /// options are used.
    /// </summary>
    public async Task<string> SummaryText(string text, string questions, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(text)) throw new ArgumentException(nameof(text));
        
        string systemContext;
        if (String.IsNullOrEmpty(questions))
        {
            systemContext =
                @$"
You are a professional system for text summarization. 
Your goal is summary from document.
The result should be displayed as text.
The result should be in document language.
";
        }
        else
        {
            systemContext =
                @$"
You are a professional system for text analizer. 
Your goal is to analyze the text and answer the questions.
Answer only on the basis of the document. Try to answer as accurately and briefly as possible.
Write answer on document language.

Questions:
{questions}
";
        }
            
        var query = @$"
Document: 
{text}

Result:
";

        var response = await CompleteQuery(query, new GPTQueryOptions(), systemContext, cancellationToken);

        return response;
    }

    public async Task<ClassificationResult> ClassifyText(string text, Dictionary<string, string> classes, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(text)) throw new ArgumentException(nameof(text));
        if (classes == null || classes.Count == 0) throw new ArgumentException("Classes can't be empty!");
        
        var i = 1;
        var classesSb = new StringBuilder();
        // Builds the same numbered list as BuildEntitiesString, but with "Description:" labels in
        // place of the colon.
        foreach (var _class in classes.Where(x => !string.IsNullOrWhiteSpace(x.Key)))
        {
            classesSb.Append($"{i}. \"{_class.Key}\".");
            if (!string.IsNullOrEmpty(_class.Value)) classesSb.Append($" Description: {_class.Value}");
            else classesSb.Append(" Description: no description");
            classesSb.AppendLine();
            i++;
        }
        
        var systemContext =
            @$"
You are a system for document classification. 
Your goal is to classify text document by class list. 

List of classes with description: 
{classesSb.ToString().Trim()}

Result should only contain name from class list or empty string if document does not belong to any class and classification accuracy.
Answer short.

Result must be in format:
Name of class | Accuracy (without percent, from 0 to 100)

Example:
Class1 | 90

";
            
        var query = @$"
Document: 
{text}

Result:
";

        var options = new GPTQueryOptions()
        {
            Temperature = 0.0f
        };

        var response = await CompleteQuery(query, options, systemContext, cancellationToken);

        // For example, "Class1 | 90" gives splitterIdx 6, class "Class1" and accuracy 90.
        var splitterIdx = response.IndexOf('|');
        try
        {
            // int.Parse accepts " 90" because surrounding whitespace is allowed.
            return new ClassificationResult
            {
                Class = response.Substring(0, splitterIdx).Trim(),
                Accuracy = int.Parse(response.Substring(splitterIdx + 1))
            };
        }
        catch
        {
            // A reply without '|' makes IndexOf return -1 and Substring throw. A non-integer
            // accuracy such as "90%" makes int.Parse throw. Either way the raw reply becomes the
            // class, and accuracy is -1.
            return new ClassificationResult { Class = response, Accuracy = -1 };
        }
    }
    
    public async Task<Embeddings.Models.VectorEmbeddings> GetEmbeddings(string text, CancellationToken cancellationToken = default)
    {
        // Sends a one-item batch and returns its only vector.
        return (await GetEmbeddings(new List<String> { text }, cancellationToken)).First();
    }

    public async Task<List<Embeddings.Models.VectorEmbeddings>> GetEmbeddings(List<string> list, CancellationToken cancellationToken = default)
    {
        // The embedding model is fixed here and does not follow the engine's Model property.
        var embeddingResult = await _openAIService.Embeddings.CreateEmbedding(new EmbeddingCreateRequest
        {
            InputAsList = list,
            Model = Models.TextEmbeddingAdaV2
        }, cancellationToken);

        if (embeddingResult.Successful)
        {
            // Sorting by Index makes the output list match the order of the input strings.
            return embeddingResult.Data.OrderBy(x => x.Index).Select(x => new Embeddings.Models.VectorEmbeddings(x.Embedding)).ToList();
        }

        if (embeddingResult.Error == null)
        {
            throw new Exception($"Get embeddings error: Unknown Error");
        }

        throw new Exception($"Get embeddings error: {embeddingResult.Error.Code}: {embeddingResult.Error.Message}");
    }
}
