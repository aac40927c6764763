using GARDETIA.Classes;

namespace GARDETIA.Global
{
    /// <summary>
    /// The user signed in to this run of the program.
    /// </summary>
    class UserParameter
    {
        public static Users CurrentUser = new Users();
    }
}
