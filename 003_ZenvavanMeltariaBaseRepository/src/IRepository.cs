using System;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository.Table;

namespace Zenvavan.Meltaria.Base.Repository
{
    /// <summary>
    /// The catalogue as one unit of work: changes made through the three tables are written together by SaveChanges.
    /// </summary>
    public interface IRepository : IDisposable
    {
        IEditable<Definition> Definitions { get; }
        IEditable<Element> Elements { get; }
        IEditable<Parameter> Parameters { get; }

        void SaveChanges();
    }
}
