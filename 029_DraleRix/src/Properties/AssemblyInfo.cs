using System.Runtime.CompilerServices;

// The tests put a driver of their own where SBSDKInstance creates the driver object.
[assembly: InternalsVisibleTo("Tests")]
