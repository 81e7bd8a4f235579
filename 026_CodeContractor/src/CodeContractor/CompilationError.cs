/*
 * Plain record of one compiler error: message, zero-based line, column.
 */
namespace CodeContractor
{
    public class CompilationError
    {
        public string Text;
        public int Line;
        public int Column;
    }
}
