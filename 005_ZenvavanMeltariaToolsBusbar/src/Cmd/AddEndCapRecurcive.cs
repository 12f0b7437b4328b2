/*
 * Walks depth-first through every element reachable by connector links from a starting family
 * instance. At each non-utility connector of a family instance that has nothing attached, it
 * places a new instance of the given symbol, turns it to match, links it to that connector and
 * copies the line name and amperage onto it. The list of visited elements grows during the walk,
 * so each reached element is entered once, even when the network forms loops. One operator runs
 * every create, check and rotate operation and is disposed when the walk ends.
 */
using Autodesk.Revit.DB;
using static Zenvavan.CachedDocs;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Busbar.Model;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Rotate.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.Busbar.Cmd
{
    /// <summary>
    /// Добавление ответвления рекурсивно
    /// </summary>
    class AddEndCapRecurcive : IOperation
    {
        private readonly Documents docs;
        private readonly FamilyInstance straight;
        private readonly FamilySymbol symbol;
        private readonly IRepository repo;
        /// <summary>
        /// Shared by every operation run during the walk, including the ones in CheckTwoFittings;
        /// Set disposes it.
        /// </summary>
        private readonly IOperator pool = new Operator();

        public AddEndCapRecurcive(Documents docs, FamilyInstance straight,FamilySymbol symbol, IRepository repo)
        {
            this.docs = docs;
            this.straight = straight;
            this.symbol = symbol;
            this.repo = repo;
        }

        public Status Set()
        {
            // The start element is seeded as visited so that neighbours pointing back to it do not
            // re-enter it.
            List<Element> curves = new List<Element>() { straight };
            // The operator is disposed once, after the whole walk (also when it throws), so every
            // operation run during recursion shares it.
            try
            {
                GetCablesRecurcive(straight, ref curves);
            }
            finally
            {
                pool.Dispose();
            }
            return Status.Run();
        }

        /// <summary>
        /// Visited elements are matched by Id with a linear scan, so each lookup costs time
        /// proportional to the number of elements already reached.
        /// </summary>
        private void GetCablesRecurcive(Element straight, ref List<Element> curves)
        {
            var connectors = Util.GetConnectors(straight);

            foreach (var item in connectors)
            {
                var el = Util.GetReferenceOfConnector(item);
                if (el != null)
                {
                    if (curves.FirstOrDefault(e => e.Id == el.Id) == null)
                    {
                        curves.Add(el);
                        GetCablesRecurcive(el, ref curves);
                    }
                }
                else
                {
                    // Only family instances get new elements, and connectors flagged as Utility
                    // are skipped even when free.
                    var curr = straight as FamilyInstance;
                    if (curr != null && !item.Utility)
                    {

                        VectorUpDirection dir = new VectorUpDirection(curr, item);
                        FamilyInstance res;
                        pool.RunOperation(new CreateBusbar(docs.Doc, symbol,
                            (AmperageType)400, item.Origin), out res);

                        // Regenerate so that Rotate reads the placed element's real transform.
                        docs.Doc.Regenerate();
                        Rotate(curr, res, item);
                        // Turns the new element step by step until CheckNORMAL accepts it against
                        // the current element.
                        CheckTwoFittings(docs, curr, res, pool);

                        //Установка параметров
                        var ln = curr.get_Parameter(M_ParameterSet.LineName.Guid).AsString();
                        res.get_Parameter(M_ParameterSet.LineName.Guid).Set(ln);

                        var value = curr.get_Parameter(M_ParameterSet.Amperage.Guid).AsDouble();
                        res.get_Parameter(M_ParameterSet.Amperage.Guid).Set(value);

                        // The first connector of the new element is the one joined to the free
                        // connector.
                        var best = Util.GetConnectors(res).FirstOrDefault();

                        // If that connector already sits on the free connector's origin (within
                        // 1e-9), the element is turned half a turn about its Z axis and then about
                        // its X axis before joining. Both axes come from the transform read once
                        // before either turn.
                        if (item.Origin.IsAlmostEqualTo(best.Origin, 1e-9))
                        {
                            var t = res.GetTotalTransform();
                            ElementTransformUtils.RotateElement(docs.Doc, res.Id, Line.CreateBound(t.Origin, t.Origin + t.BasisZ), Math.PI);
                            ElementTransformUtils.RotateElement(docs.Doc, res.Id, Line.CreateBound(t.Origin, t.Origin + t.BasisX), Math.PI);
                            item.ConnectTo(best);
                        }
                        else
                        {
                            item.ConnectTo(best);
                        }
                        // Regenerate so that later steps of the walk see the new connection and
                        // geometry.
                        docs.Doc.Regenerate();
                    }
                }
            }
        }

        /// <summary>
        /// Compares the target direction with the element's local Z axis and picks one of two ways
        /// to turn it; the document is regenerated at the end.
        /// </summary>
        private void Rotate(FamilyInstance curr, FamilyInstance fi, Connector cn)
        {
            VectorUpDirection vector = new VectorUpDirection(curr, cn);

            var t = fi.GetTotalTransform();

            //Нужен ли вращение по оси Y
            double ang = vector.Direction.AngleTo(t.BasisZ);
            // угол между двумя векторами
            if (ang > 1e-9 && Math.Abs(ang - Math.PI) > 1e-9)
            {
                // Direction not parallel to Z (angle between 1e-9 and π−1e-9): one turn about Z by
                // the XY-plane angle from −BasisX to the direction, minus π. If −BasisX already
                // matches the direction, the turn is −π.
                Line line = Line.CreateBound(t.Origin, t.Origin + t.BasisZ);
                ang = this.AngleBetween(-t.BasisX, vector.Direction.Normalize());
                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, line, ang - Math.PI);
            }
            else
            {
                // Direction parallel or opposite to Z: a turn about Y by π/2 − ang (+π/2 when ang
                // is 0, −π/2 when ang is π), then a turn about the new X axis.
                Line line = Line.CreateBound(t.Origin, t.Origin + t.BasisY);
                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, line, (Math.PI / 2) - ang);
                // The second turn needs the transform after the first turn, so the document is
                // regenerated and the transform read again.
                docs.Doc.Regenerate();
                t = fi.GetTotalTransform();
                double second = AngleBetween(t.BasisY, vector.X);
                line = Line.CreateBound(t.Origin, t.Origin + t.BasisX);
                ElementTransformUtils.RotateElement(docs.Doc, fi.Id, line, second * (ang > 1e-9 ? 1 : -1) - Math.PI);
            }

            docs.Doc.Regenerate();
        }

        /// <summary>
        /// Signed angle from norm1 to norm2 measured in the XY plane only; Z is ignored. The result
        /// lies between −π and π. Inputs need not be unit length. Example: (1,0,0) to (0,1,0) gives
        /// sin 1, cos 0, so π/2; swapping them gives −π/2.
        /// </summary>
        private double AngleBetween(XYZ norm1, XYZ norm2)
        {
            double sin = norm1.X * norm2.Y - norm2.X * norm1.Y; // cross product
            double cos = norm1.X * norm2.X + norm1.Y * norm2.Y; // dot product

            return Math.Atan2(sin, cos);
        }

        /// <summary>
        /// Runs up to 20 rotate-and-recheck rounds and stops at the first passing check.
        /// </summary>
        private void CheckTwoFittings(Documents docs, FamilyInstance first, FamilyInstance second, IOperator pool)
        {
            bool result;
            pool.RunOperation(new CheckNORMAL(docs.Doc, first, second), out result);

            if (!result)
            {
                for (int i = 0; i < 20; i++)
                {
                    if (result) break;
                    pool.RunOperation(new RotateFittingElement(docs, repo, second));
                    // Regenerate before checking again so that CheckNORMAL sees the latest turn.
                    docs.Doc.Regenerate();
                    pool.RunOperation(new CheckNORMAL(docs.Doc, first, second), out result);
                }
            }

        }
    }
}
