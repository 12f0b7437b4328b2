/*
 * Entity Framework Core context over one SQLite file next to the executing assembly, holding
 * elements, parameters and definitions. Its constructor installs the assembly resolver and the
 * e_sqlite3 provider before touching the database, and every instance opens the same file.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System.IO;
using System.Reflection;

namespace Zenvavan.Meltaria.Base.Repository.Context
{
    public class Library : DbContext
    {
        /// <summary>
        /// Resolved once from the executing assembly's folder; the file and its db subfolder are
        /// created on first use.
        /// </summary>
        public static string path = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + @"\db\" + "db_library.db";
        public DbSet<Data.Element> Elements { get; set; }
        public DbSet<Data.Parameter> Parameters { get; set; }
        public DbSet<Data.Definition> Definitions { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"Data Source={path}")
                .ConfigureWarnings(warnings =>
                {
                    // Includes that EF Core would ignore throw instead of logging a warning.
                    warnings.Throw(CoreEventId.IncludeIgnoredWarning);
                });
        }

        internal protected Library()
        {
            FunctionsAssemblyResolver.RedirectAssembly();

            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Builds the schema only when the database is missing; an existing file is left
            // untouched.
            Database.EnsureCreated();
        }
    }
}
