using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.Vegas.MobileSync.Tests")]
