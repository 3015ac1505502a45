using System.Runtime.CompilerServices;

// The tests open remote files through OpenRemoteFileHandler and read the resource texts, both internal.
[assembly: InternalsVisibleTo("Tests")]
