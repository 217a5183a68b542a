using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.Vegas.PluginManager.Tests")]
