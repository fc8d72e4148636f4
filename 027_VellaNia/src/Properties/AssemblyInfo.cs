using System.Runtime.CompilerServices;

// The tests reach the eraser and gesture logic, which is internal.
[assembly: InternalsVisibleTo("Tests")]
