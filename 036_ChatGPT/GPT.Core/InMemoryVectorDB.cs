using System.Text.Json;
using Embeddings;
using Embeddings.Extensions;
using Embeddings.Models;

namespace Vector
{
    /// <summary>
    /// Keeps document chunks with their embeddings in memory; a query returns the chunks nearest to
    /// the query's embedding (cosine similarity). SaveToFile/LoadFromFile keep the chunks as JSON.
    /// </summary>
    public class InMemoryVectorDB : IVectorDBClient
    {
        private readonly IEmbeddingEngine _engine;
        private List<Entry> _entries = new();

        public InMemoryVectorDB(IEmbeddingEngine engine) => _engine = engine;

        public async Task AddDocument(string text, int chunkSize, int overlappingChunkSize, CancellationToken cancellationToken = default)
        {
            var chunks = text.SplitToChunks(chunkSize, overlappingChunkSize);
            var vectors = await _engine.GetEmbeddings(chunks, cancellationToken);
            _entries.AddRange(chunks.Select((c, i) => new Entry(c, vectors[i].Vector)));
        }

        public async Task<List<VectorDBQueryResult>> Query(string query, int topElements, CancellationToken cancellationToken = default)
        {
            var q = await _engine.GetEmbeddings(query, cancellationToken);
            return _entries.OrderByDescending(e => q.CosineSimilarity(new VectorEmbeddings(e.Vector)))
                .Take(topElements)
                .Select(e => new VectorDBQueryResult { Content = e.Content })
                .ToList();
        }

        public void SaveToFile(string path) => File.WriteAllText(path, JsonSerializer.Serialize(_entries));

        public void LoadFromFile(string path) => _entries = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(path));

        private record Entry(string Content, double[] Vector);
    }
}
