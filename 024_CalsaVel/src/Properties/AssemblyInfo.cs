using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("024_CalsaVel.Tests")]
