/*
 * Bit flags for text styling, where None is 0. Combine flags with |; for example, Bold | Italic is
 * 0x3.
 */
using System;

namespace Runner.Core.Models.Messages.Content;

[Flags]
public enum StylizedTextType
{
    None = 0x0,
    Bold = 0x1,
    Italic = 0x2,
    Underline = 0x4,
    Image = 0x8,
    Foreground = 0x10,
    Background = 0x20,
    DotedUnderline = 0x40,
    Small = 0x80
}
