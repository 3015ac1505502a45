using System.Runtime.CompilerServices;

// FilesystemDaemon is internal and nothing in the build starts it yet: the tests start it directly.
[assembly: InternalsVisibleTo("Tests")]
