using System.Runtime.CompilerServices;

// The unit tests build a CustomDataContainer over their own store (its constructor is internal).
[assembly: InternalsVisibleTo("CalsaVel.Vegas.Tests")]
