/*
 * Minimal message content contract: a content kind, a parent flag and string data.
 */
using System;

namespace Runner.Core.Models.Messages.Content
{
    public interface IContent
    {
        ContentType ContentType { get; }
        bool HasParent { get; }
        String Data { get;}
    }
}
