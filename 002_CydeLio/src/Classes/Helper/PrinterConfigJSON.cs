/*
 * Holds page width and height for two printers as strings that carry their unit. The constructor
 * sets defaults, and any setter can replace them.
 */
namespace CydeLio.Classes.Helper
{
    internal class PrinterConfigJSON
    {
        public string Printer1Width { get; set; }
        public string Printer1Height { get; set; }
        public string Printer2Width { get; set; }
        public string Printer2Height { get; set; }
        
        public PrinterConfigJSON()
        {
            Printer1Width = "72mm";
            Printer1Height = "3276mm";
            Printer2Width = "72mm";
            Printer2Height = "2794mm";
        }
    }
}
