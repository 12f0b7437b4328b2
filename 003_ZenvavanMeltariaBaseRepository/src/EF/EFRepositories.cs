/*
 * EFRepository<T> stages create, update and remove operations for one entity type in a shared
 * Library context's change tracker and runs filtered queries against it; nothing is written until
 * that context saves. The three subclasses bind it to Definition, Element and Parameter.
 */
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository.Context;
using Zenvavan.Meltaria.Base.Repository.Table;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Zenvavan.Meltaria.Base.Repository.EF
{
    public abstract class EFRepository<T> : IEditable<T> where T : class
    {
        protected internal readonly DbSet<T> set;
        protected internal readonly Library context;

        protected internal EFRepository(Library context)
        {
            this.context = context;
            set = context.Set<T>();
        }

        public IEnumerable<T> Create(params T[] items)
        {
            for (int i = 0; items.Count() > i; i++)
            {
                // Tracked as Added; any store-generated values appear on the returned items only
                // after the context saves.
                set.Add(items.ElementAt(i));
            }

            return items;
        }

        public virtual IList<T> Select(Expression<Func<T, bool>> predicate = null, params Expression<Func<T, object>>[] includes)
        {
            IQueryable<T> query = set;

            if (includes != null)
            {
                // Chains each include in order to eager-load those navigations; the predicate then
                // filters in the database, and ToList runs the query at once.
                query = includes.Aggregate(query, (current, include) => current.Include(include));
            }

            if (predicate != null) query = query.Where(predicate);

            return query.ToList();
        }

        public void Update(params T[] items)
        {
            for (int i = 0; items.Count() > i; i++)
            {
                // Modified attaches an untracked entity and flags all its properties, so saving
                // writes every column.
                context.Entry(items.ElementAt(i)).State = EntityState.Modified;
            }
        }

        public void Remove(params int[] items)
        {
            for (int i = 0; items.Count() > i; i++)
            {
                // Find checks tracked entities before querying by primary key; unmatched ids are
                // skipped silently.
                var item = set.Find(items.ElementAt(i));

                if (item != null) set.Remove(item);
            }
        }
    }

    public class DefinitionEFRepository : EFRepository<Definition>
    {
        public DefinitionEFRepository(Library context) : base(context) { }
    }

    public class ElementEFRepository : EFRepository<Element>
    {
        public ElementEFRepository(Library context) : base(context) { }
    }

    public class ParameterEFRepository : EFRepository<Parameter>
    {
        public ParameterEFRepository(Library context) : base(context) { }
    }
}
