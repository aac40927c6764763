/*
 * Declares enums for operation kind, form kind and add, edit or show mode.
 */
namespace GARDETIA.Jalmetro2024.Global24
{
    public enum OpType { Buy, Sell, Machine, ReturnBuy, ReturnSell }
    public enum FormType { Invoice,  Order, ArchiveOrder }
    public enum ProcessType { Add, Edit, Show }
}
