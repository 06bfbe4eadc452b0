namespace valroVex
{
    public class brariMexZIdx
    {
        /// <summary>
        /// Holds no state, so instances can't differ from one another.
        /// </summary>
        public brariMexZIdx()
        {
        }

    }
}
