using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("040_CalsaVelVegasRenderAs.Tests")]
[assembly: InternalsVisibleTo("Examples")]
