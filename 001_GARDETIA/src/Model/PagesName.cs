/*
 * Lists five page identifiers, valued 0 to 4 in declaration order.
 */
namespace GARDETIA.Model
{
    public enum PagesName { POS, Items, Invoices, PrintingQueue, Settings }
}
