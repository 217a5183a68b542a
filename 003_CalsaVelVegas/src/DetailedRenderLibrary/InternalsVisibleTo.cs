using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("003_CalsaVelVegas.Tests")]
