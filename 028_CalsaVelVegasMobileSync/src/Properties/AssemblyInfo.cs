using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("028_CalsaVelVegasMobileSync.Tests")]
