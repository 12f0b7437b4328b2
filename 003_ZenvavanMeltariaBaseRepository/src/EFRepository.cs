/*
 * Owns one Library context and builds a repository per entity over it, so changes staged through
 * any of them share one change tracker and are written together by SaveChanges.
 */
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository.Context;
using Zenvavan.Meltaria.Base.Repository.Table;

namespace Zenvavan.Meltaria.Base.Repository
{
    public class EFRepository : IRepository
    {
        Library db;

        public EFRepository()
        {
            db = new Library();

            this.Definitions = new EF.DefinitionEFRepository(db);
            this.Elements = new EF.ElementEFRepository(db);
            this.Parameters = new EF.ParameterEFRepository(db);
        }

        public IEditable<Definition> Definitions { get; }
        public IEditable<Element> Elements { get; }
        public IEditable<Parameter> Parameters { get; }

        public void Dispose()
        {
            // Repositories built here share this context and are unusable after it is disposed.
            db.Dispose();
        }

        public void SaveChanges()
        {
            db.SaveChanges();
        }
    }
}
