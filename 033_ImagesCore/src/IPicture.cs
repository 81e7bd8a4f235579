namespace Images.Core;

/// <summary>
/// An image that <see cref="Picture"/> stands for.
/// </summary>
public interface IPicture
{
}
