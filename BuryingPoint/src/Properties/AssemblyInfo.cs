using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ETModel")]
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("BuryingPointExample")]
