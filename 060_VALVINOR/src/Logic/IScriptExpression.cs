/*
 * Contract for an object that exposes an expression string that can be read and written.
 */
namespace VALVINOR.Logic
{
    public interface IScriptExpression
    {
        string Expression { get; set; }
    }
}
