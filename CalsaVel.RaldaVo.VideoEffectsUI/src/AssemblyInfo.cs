using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CalsaVel.RaldaVo.VideoEffectsUI.Tests")]
[assembly: InternalsVisibleTo("Examples")]
