using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.Vegas.TextToSpeech.Tests")]
