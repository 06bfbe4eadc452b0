using quaneTro;

namespace valroVex
{
    public class brariMexKIdx
    {
        /// <summary>
        /// Has no fields, so every instance behaves the same.
        /// </summary>
        public brariMexKIdx()
        {
        }


    }
}
