/*
 * Makes sure the document's cable tray size table contains the given size, and adds it when it is
 * absent. The loop compares every existing entry's NominalDiameter with the value within 1e-9. A
 * new entry uses the same value for its nominal, inner and outer diameters, and is flagged as used
 * in size lists and in sizing.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SetCableTraySIZES : IOperation
    {
        private readonly CachedDocs.Documents docs;
        private readonly double size;

        public SetCableTraySIZES(CachedDocs.Documents docs, double size)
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
                // The loop does not stop at a match; it only sets the flag, so the outcome is the
                // same whichever entry matches.
                if (Math.Abs(sizeIterator.Current.NominalDiameter - diam) < 0.000000001)
                {
                    isExist = true;
                }
            }

            if (!isExist)
            {
                // This local shadows the size field; from here on the name refers to the new
                // MEPSize.
                var size = new MEPSize(diam, diam, diam, true, true);
                sizes.AddSize(size);
            }

            return Status.Run();
        }
    }
}
