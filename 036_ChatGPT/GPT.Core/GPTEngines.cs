using Embeddings.Models;
using GPT.Core.Models;

namespace GPT.Core
{
    /// <summary>Text jobs a language model does for the GPT activities (002, 018).</summary>
    public interface IGPTEngine
    {
        Task<string> CompleteQuery(string query, GPTQueryOptions options, string? systemContext = null, CancellationToken cancellationToken = default);
        Task<Dictionary<string, string>> ExtractEntitiesFromText(string text, Dictionary<string, string> entitites, CancellationToken cancellationToken = default);
        Task<string> SummaryText(string text, string questions, CancellationToken cancellationToken = default);
        Task<ClassificationResult> ClassifyText(string text, Dictionary<string, string> classes, CancellationToken cancellationToken = default);
    }

    /// <summary>An engine the smart (web) activities can check before they call it.</summary>
    public interface ISmartEngine
    {
        Task<bool> IsConnectionEstablished(CancellationToken cancellationToken = default);
    }

    /// <summary>Gives the engine configured in the host (Studio registers one with Splat).</summary>
    public interface IGptEngineProvider
    {
        ISmartEngine Engine { get; }
    }
}

namespace GPT.Core.Models
{
    /// <summary>Sampling options of one query; null leaves the service default.</summary>
    public class GPTQueryOptions
    {
        public float? TopP { get; set; }
        public int? MaxTokens { get; set; }
        public float? Temperature { get; set; }
    }

    public class ClassificationResult
    {
        public string Class { get; set; }
        /// <summary>0..100, or -1 when the answer could not be read.</summary>
        public int Accuracy { get; set; }
    }
}
