/*
 * Adds the given value to the document's CableTraySizes table when no existing entry has that
 * nominal diameter within 1e-9. A new entry carries the value only as its nominal diameter, with
 * inner and outer diameters of 0.0. It is flagged as used in size lists and in sizing.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SetPitONConduitSizes : IOperation
    {
        private readonly CachedDocs.Documents docs;
        private readonly double size;

        public SetPitONConduitSizes(CachedDocs.Documents docs, double size)
        {
            this.docs = docs;
            this.size = size;
        }

        public Status Set()
        {
            var diam = size;
            var sizes = CableTraySizes.GetCableTraySizes(docs.Doc);

            bool isExist = false;
            var sizeIterator = sizes.GetCableTraySizesIterator();
            while (sizeIterator.MoveNext())
            {
                // The scan runs through the whole table even after a match; only the flag records
                // that the size exists.
                if (Math.Abs(sizeIterator.Current.NominalDiameter - diam) < 0.000000001)
                {
                    isExist = true;
                }
            }

            if (!isExist)
            {
                // This local shadows the size field; the value passed in survives as diam.
                var size = new MEPSize(diam, 0.0, 0.0, true , true);
                sizes.AddSize(size);
            }

            return Status.Run();
        }
    }
}
