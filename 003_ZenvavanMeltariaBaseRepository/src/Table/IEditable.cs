/*
 * Generic table of T: Create returns the stored items, Select filters with optional includes to
 * load, Update writes items back, and Remove takes integers.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Zenvavan.Meltaria.Base.Repository.Table
{
    public interface IEditable<T> where T : class
    {
        IEnumerable<T> Create(params T[] items);

        IList<T> Select(Expression<Func<T, bool>> predicate = null, params Expression<Func<T, object>>[] includes);

        void Update(params T[] items);

        void Remove(params int[] items);
    }
}
