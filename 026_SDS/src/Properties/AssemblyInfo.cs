using System.Runtime.CompilerServices;

// The tests call SetParentHWND, which only the native client reaches.
[assembly: InternalsVisibleTo("Tests")]
