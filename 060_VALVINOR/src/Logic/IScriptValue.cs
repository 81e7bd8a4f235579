/*
 * Contract for an object that holds an untyped value that can be read and written.
 */
namespace VALVINOR.Logic
{
    public interface IScriptValue
    {
        object Value { get; set; }
    }
}
