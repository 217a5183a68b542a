using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Belrinor.Hub.Sdk.Tests")]
