using System.Runtime.CompilerServices;

// The service's tests drive its internal classes (RunPrinting, InvoiceStatus, MySQLClass state).
[assembly: InternalsVisibleTo("CydeLio.Tests")]
