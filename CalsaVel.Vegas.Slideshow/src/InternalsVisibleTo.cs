using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.Vegas.Slideshow.Tests")]
