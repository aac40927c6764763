// Blank placeholder images for the icons the forms take from the resources; the original art is
// not part of the repository.
namespace GARDETIA.Properties
{
    internal class Resources
    {
        private static Bitmap Blank() => new Bitmap(48, 48);

        internal static Bitmap icons8_home_48 => Blank();
        internal static Bitmap icons8_invoice_48 => Blank();
        internal static Bitmap icons8_print_48 => Blank();
        internal static Bitmap icons8_setting_48 => Blank();
        internal static Bitmap TickNew => Blank();
        internal static Bitmap WarningNew => Blank();
        internal static Bitmap ErrorNew => Blank();
        internal static Bitmap InfoNew => Blank();
        internal static Bitmap FunOpen => Blank();
        internal static Bitmap FunExport => Blank();
        internal static Bitmap GroupOfItems => Blank();
    }
}
