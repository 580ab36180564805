/*
 * Holds a board cell's column and row as one mutable pair.
 */
namespace AssemblyCSharp
{
    public class MatchPoint
    {
        public int column;
        public int row;

        public MatchPoint(int column, int row)
        {
            this.column = column;
            this.row = row;
        }
    }
}
