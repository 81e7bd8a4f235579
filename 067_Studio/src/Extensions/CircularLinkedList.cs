/*
 * Lets linked list nodes be stepped forward or backward as a ring, wrapping from the last node to
 * the first and back.
 */
#nullable enable
using System.Collections.Generic;

namespace Studio.Extensions
{
    internal static class CircularLinkedList
    {
        public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current)
        {
            return current.Next ?? current.List.First!;
        }

        public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current)
        {
            return current.Previous ?? current.List.Last!;
        }
    }
}
