using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("006_CalsaVelRaldaVoVideoEffectsUI.Tests")]
[assembly: InternalsVisibleTo("Examples")]
