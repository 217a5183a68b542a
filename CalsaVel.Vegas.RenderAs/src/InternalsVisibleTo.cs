using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.Vegas.RenderAs.Tests")]
[assembly: InternalsVisibleTo("Examples")]
