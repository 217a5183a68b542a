using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("034_CalsaVelVegasPluginManager.Tests")]
