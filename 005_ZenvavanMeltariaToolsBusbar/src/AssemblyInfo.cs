using System.Runtime.CompilerServices;

// The tests run the whole-line steps (internal) on the stand-in.
[assembly: InternalsVisibleTo("Meltaria.Tests")]
