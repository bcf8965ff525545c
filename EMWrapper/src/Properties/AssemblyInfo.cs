using System.Runtime.CompilerServices;

// The tests read the internal AppSettings.
[assembly: InternalsVisibleTo("PhotoBoost.Tests")]
