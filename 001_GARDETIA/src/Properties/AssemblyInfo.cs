using System.Runtime.CompilerServices;

// The tests reach the program's internal classes (current user, options, queries).
[assembly: InternalsVisibleTo("GARDETIA.Tests")]
