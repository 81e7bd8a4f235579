using Embeddings.Models;

namespace Embeddings
{
    public interface IEmbeddingEngine
    {
        Task<VectorEmbeddings> GetEmbeddings(string text, CancellationToken cancellationToken = default);
        Task<List<VectorEmbeddings>> GetEmbeddings(List<string> list, CancellationToken cancellationToken = default);
    }

    /// <summary>A store of text chunks searched by the similarity of their embeddings.</summary>
    public interface IVectorDBClient
    {
        Task AddDocument(string text, int chunkSize, int overlappingChunkSize, CancellationToken cancellationToken = default);
        Task<List<VectorDBQueryResult>> Query(string query, int topElements, CancellationToken cancellationToken = default);
    }
}

namespace Embeddings.Models
{
    public class VectorEmbeddings
    {
        public VectorEmbeddings(IEnumerable<double> vector) => Vector = vector.ToArray();

        public double[] Vector { get; }
    }

    public class VectorDBQueryResult
    {
        public string Content { get; set; }
    }
}

namespace Embeddings.Extensions
{
    using Embeddings.Models;

    public static class EmbeddingsExtensions
    {
        /// <summary>Cuts text into pieces of chunkSize characters, each starting overlap characters before the previous one ends.</summary>
        public static List<string> SplitToChunks(this string text, int chunkSize, int overlap)
        {
            if (chunkSize <= 0 || overlap < 0 || overlap >= chunkSize)
                throw new ArgumentException("Chunk size must be positive and larger than the overlap.");
            var chunks = new List<string>();
            for (var start = 0; start < text.Length; start += chunkSize - overlap)
            {
                chunks.Add(text.Substring(start, Math.Min(chunkSize, text.Length - start)));
                if (start + chunkSize >= text.Length) break;
            }
            return chunks;
        }

        public static double CosineSimilarity(this VectorEmbeddings a, VectorEmbeddings b)
        {
            double dot = 0, na = 0, nb = 0;
            for (var i = 0; i < Math.Min(a.Vector.Length, b.Vector.Length); i++)
            {
                dot += a.Vector[i] * b.Vector[i];
                na += a.Vector[i] * a.Vector[i];
                nb += b.Vector[i] * b.Vector[i];
            }
            return na == 0 || nb == 0 ? 0 : dot / Math.Sqrt(na * nb);
        }
    }
}
