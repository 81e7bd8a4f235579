/*
 * Two expression languages: CSharp = 0 and VisualBasic = 1.
 */
namespace VALVINOR.Logic
{
    public enum ExpressionCompilationType
    {
        CSharp,
        VisualBasic
    }
}
