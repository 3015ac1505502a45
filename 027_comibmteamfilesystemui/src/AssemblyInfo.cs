using System.Runtime.CompilerServices;

// The searches' data (such as the snapshot search) and the code analysis are internal: the tests
// run them directly.
[assembly: InternalsVisibleTo("Tests")]
