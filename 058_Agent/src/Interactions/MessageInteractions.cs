/*
 * Exposes one shared ReactiveUI interaction that passes a connection error text to its handlers.
 */
using System.Reactive;
using ReactiveUI;

namespace Agent.Interactions
{
    public static class MessageInteractions
    {
        public static Interaction<string, Unit> ConnectionError { get; } = new Interaction<string, Unit>();

    }
}
