using CydeLio.Classes;

namespace CydeLio.Global
{
    class UserParameter
    {
        /// <summary>
        /// The user the service works as; RunPrinting.Pass loads it once (user 1).
        /// </summary>
        public static Users CurrentUser = null;
    }
}
