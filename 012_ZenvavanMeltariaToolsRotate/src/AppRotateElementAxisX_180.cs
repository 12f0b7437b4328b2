/*
 * Reuses the 90-degree command's selection, checks and transaction, giving the transaction its own
 * name and overriding Rotate so that it calls Rotate180 on the unit.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Rotate
{
    public class AppRotateElementAxisX_180 : AppRotateElementAxisX_90
    {
        public AppRotateElementAxisX_180() : base() { TrName = "Повернуть элемент на 180"; }

        internal override void Rotate(Zenvavan.CachedDocs.Documents docs, Operator pool, Unit.UnitBusbar unit)
        {
            unit.Rotate180(docs, pool, Repo);
        }
    }
}
