// The unit tests reach the speech-to-text analysis (internal).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TextbasedEditing.Tests")]
