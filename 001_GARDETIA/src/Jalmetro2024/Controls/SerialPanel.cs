namespace GARDETIA.Jalmetro2024.Controls
{
    /// <summary>
    /// The serials dialog of an item line; nothing opens it, ItemControl only declares a field of
    /// this type.
    /// </summary>
    public class SerialPanel
    {
    }
}
