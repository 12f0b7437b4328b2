/*
 * Starting from one element, follows non-utility connectors through every neighbour that carries
 * the same line-name value, straightening fittings as it meets them. Set stores the line name,
 * seeds the visited lists with the start element and hands off to CheckRecursive, a depth-first
 * walk. Matching fittings that pass the busbar-type test are checked against the fitting they were
 * reached from and re-rotated up to 20 times before the walk continues past them, while cable
 * trays are merely gathered. Once the walk ends, Set runs RotateCable on each gathered tray using
 * the height and width given at construction.
 */
namespace Zenvavan.Meltaria.Tools.Rotate.Cmd
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;

    using static Zenvavan.CachedDocs;
    using Zenvavan.Meltaria.Base.Repository;
    using Zenvavan.Meltaria.Tools.Cmd;
    using Zenvavan.Meltaria.Tools.Model;
    using Zenvavan.Operation;

    using System.Collections.Generic;
    using System.Linq;
    using Zenvavan.Operation.Utility;

    public class CheckAndRotateAllElements3 : IOperation
    {
        #region types

        #endregion

        #region fields

        private readonly Documents docs;

        private readonly IOperator pool;

        private readonly IRepository repo;

        private readonly Element element;

        private readonly double height;

        private readonly double width;

        /// <summary>
        /// Assigned at the start of Set and compared by CheckRecursive against every neighbour, so
        /// Set must run first.
        /// </summary>
        private string lineName;

        #endregion

        #region constructors

        public CheckAndRotateAllElements3(Documents docs, IOperator pool, IRepository repo, Element element, double height, double width)
        {
            this.docs = docs;
            this.pool = pool;
            this.repo = repo;
            this.element = element;
            this.height = height;
            this.width = width;
        }

        #endregion

        #region properties

        #endregion

        #region methods

        #endregion

        #region Implementation of IOperation

        public Status Set()
        {
            // Every neighbour is compared against this line name; neighbours without the parameter
            // are skipped, but the start element must have it.
            this.lineName = this.element.get_Parameter(M_ParameterSet.LineName.Guid).AsString();

            // Gathered cable trays; the list doubles as the visited set for trays, so none is
            // entered twice, and it fixes the order in which trays are rotated after the walk.
            List<Element> elements = new List<Element>();
            // Fittings already handled. A fitting is added after its check-and-rotate step, so the
            // list is both the visited set and the source of the reference fitting when the walk
            // arrives from a tray.
            List<FamilyInstance> fittings = new List<FamilyInstance>();

            // Seeding the start element keeps the walk from coming back to it; a start fitting is
            // never checked or rotated itself, it only serves as reference for its direct
            // neighbours.
            if (this.element is FamilyInstance instance)
            {
                fittings.Add(instance);
            }
            else
            {
                elements.Add(this.element);
            }

            this.CheckRecursive(this.element, ref elements,ref fittings);

            if (elements.Count() > 0)
            {
                foreach (Element element in elements)
                {
                    CableTray tray = (CableTray)element;

                    // Each tray receives the constructor's height and width, the same pair for all
                    // of them.
                    _ = this.pool.RunOperation(new RotateCable(this.docs.Doc, tray, this.height, this.width));
                }
            }

            // Returns Status.Run regardless of how many elements were reached, including none.
            return Status.Run();
        }

        #endregion

        /// <summary>
        /// Visits each non-utility connector of control, takes the element on the other end and
        /// recurses into it when it matches and is new. The two lists are shared through all levels
        /// of recursion, which is what stops loops in the network.
        /// </summary>
        private void CheckRecursive(Element control, ref List<Element> elements, ref List<FamilyInstance> fittings)
        {
            foreach (Connector connector in Service.Util.GetConnectors(control))
            {
                if (!connector.Utility)
                {
                    Element next = Service.Util.GetReferenceOfConnector(connector);
                    if (next != null)
                    {
                        // An element lacking the line-name parameter fails the pattern match and
                        // is skipped, as is one on another line.
                        if (next.get_Parameter(M_ParameterSet.LineName.Guid) is Parameter name && name.AsString() == this.lineName)
                        {
                            if (next is FamilyInstance f)
                            {
                                // Symbol type filter: the remainder modulo 600 has to be above 99.
                                // For instance, 712 leaves 112 and passes, 650 leaves 50 and is
                                // skipped, and 150 passes.
                                if (f.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger() % 600 > 99
                                    && fittings.FirstOrDefault(e => e.Id == f.Id) == null)
                                {
                                    // Reference fitting for the check. Coming from a fitting, that
                                    // fitting is used; coming from a tray, it is the first fitting
                                    // already in fittings found on one of the tray's connectors,
                                    // and it stays null if none is found.
                                    FamilyInstance preview = null;
                            
                                    if (control is FamilyInstance fi)
                                    {
                                        preview = fi;
                                    }
                                    else
                                    {
                                        foreach (Connector coon in Service.Util.GetConnectors(control))
                                        {
                                            Element _r = Service.Util.GetReferenceOfConnector(coon);

                                            FamilyInstance np = _r == null ? null : fittings.FirstOrDefault(e => e.Id.IntegerValue == _r.Id.IntegerValue);

                                            if (np != null)
                                            {
                                                preview = np;
                                                break;
                                            }
                                        }
                                    }

                                    // The first check's result is captured by the lambda. When it
                                    // is false, each pass runs RotateFittingElement on f,
                                    // regenerates the document so the recheck sees the new
                                    // position, and checks again, ending at the first true result
                                    // or after 20 passes.
                                    _ = this.pool.RunOperation(new CheckNORMAL(this.docs, preview, f), out bool result)
                                        .RunOperation(poo =>
                                        {
                                            if (!result)
                                            {
                                                for (int i = 0; i < 20; i++)
                                                {
                                                    if (result)
                                                    {
                                                        break;
                                                    }
                                                    pool.RunOperation(new RotateFittingElement(docs, repo, f));
                                                    docs.Doc.Regenerate();
                                                    pool.RunOperation(new CheckNORMAL(docs, preview, f), out result);
                                                }
                                            }
                                            return;
                                        });
                                    // Recorded only after its check, so f becomes the reference
                                    // for the next fitting along the walk.
                                    fittings.Add(f);
                                    this.CheckRecursive(f, ref elements, ref fittings);
                                }
                            }
                            else
                            {
                                // Only cable-tray category elements not already in elements are
                                // gathered; other non-fitting elements end that branch.
                                if (next.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray &&
                                    elements.FirstOrDefault(e => e.Id == next.Id) == null)
                                {
                                    elements.Add(next);
                                    this.CheckRecursive(next, ref elements, ref fittings);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
