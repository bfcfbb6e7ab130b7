namespace ELBEREN
{
    /// <summary>
    /// The race track: columns 1 to w, each a column of h cells indexed from 0, row 0 at the top.
    /// </summary>
    public class Tarray
    {
        private readonly Column[] columns = new Column[Program.w];

        public Tarray()
        {
            for (int j = 0; j < columns.Length; j++)
                columns[j] = new Column();
        }

        public Column this[int j] => columns[j - 1];

        public class Column
        {
            public int[] NullBasedArray = new int[Program.h];
        }
    }
}
