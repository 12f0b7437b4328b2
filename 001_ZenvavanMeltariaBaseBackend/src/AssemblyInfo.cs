using System.Runtime.CompilerServices;

// The tests run the catalogue job (OpenedFamily) on the stand-in: App.Execute names a WPF message box.
[assembly: InternalsVisibleTo("Meltaria.Tests")]
