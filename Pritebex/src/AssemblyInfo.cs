using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DirectConnect.Tests")]
