/*
 * Describes one completion suggestion: its text, an asynchronously produced description and tags,
 * settable only by derived or same-assembly code.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace CodeContractor.Completion
{
    public class CompletionItem
    {
        public string Text { get; protected internal set; }

        public Task<string> Description { get; protected internal set; }

        public ImmutableArray<string> Tags { get; protected internal set; }
    }
}
