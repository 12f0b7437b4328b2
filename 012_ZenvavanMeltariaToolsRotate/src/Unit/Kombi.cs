/*
 * Turns a combination busbar fitting by a quarter turn about an axis at its connected end, then
 * slides it back onto the neighbour it was detached from. Rotate90 hands the move to
 * GetElementIdForKombi. Like the flange variant, it then retries RotateFittingElement up to 20
 * times until CheckNORMAL accepts the alignment with the non-straight element on its line.
 * KombiLeft and KombiRight differ only in the direction used for the axis.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Service;
using Zenvavan.Meltaria.Base.Repository;

namespace Zenvavan.Meltaria.Tools.Rotate.Unit
{
    public class Kombi : UnitBusbar
    {
        /// <summary>
        /// Axis direction used when the axis passes through a connector: t.BasisZ for left units
        /// and its negation for right units.
        /// </summary>
        protected internal XYZ vector;

        public Kombi(FamilyInstance fi) : base(fi)
        {
        }

        public override void Rotate90(Zenvavan.CachedDocs.Documents docs, IOperator pool, IRepository repo)
        {
            GetElementIdForKombi(docs, pool, repo, currentBusbar);

            FamilyInstance fiNonStraight; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.GetNonStraightWithLineName(docs, currentBusbar), out fiNonStraight);
            if (fiNonStraight != null)
            {
                bool isNormal; pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckNORMAL(docs, fiNonStraight, currentBusbar), out isNormal);

                if (!isNormal)
                {
                    for (int i = 0; i < 20; i++)
                    {
                        if (isNormal)
                            break;
                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Rotate.Cmd.RotateFittingElement(docs, repo, currentBusbar));
                        docs.Doc.Regenerate();

                        pool.RunOperation(new Zenvavan.Meltaria.Tools.Cmd.CheckNORMAL(docs, fiNonStraight, currentBusbar), out isNormal);
                    }
                }
            }

            docs.Doc.Regenerate();
        }

        /// <summary>
        /// Disconnects the first connected pair and rotates fi by 90 degrees about the axis. It
        /// then passes fi to RotateUnit.UnitBusbar.Create(...).Rotate(repo) before moving the
        /// fitting back and reconnecting it.
        /// </summary>
        private void GetElementIdForKombi(Zenvavan.CachedDocs.Documents docs, IOperator pool, IRepository repo, FamilyInstance fi)
        {
            // The axis is computed while the connection still exists, because GetAxis looks for a
            // connected connector.
            var line = GetAxis();

            Connector con1 = null;
            Connector con2 = null;
            bool isExit = false;
            foreach (var item in cns)
            {
                if (isExit)
                {
                    break;
                }
                if (item.IsConnected)
                {
                    var el = item.GetReferenceOfConnector();
                    if (el != null)
                    {
                        foreach (var c in el.GetConnectors())
                        {
                            if (item.IsConnectedTo(c))
                            {
                                item.DisconnectFrom(c);

                                con1 = item;
                                con2 = c;
                                isExit = true;
                                break;
                            }
                        }

                    }
                }
            }

            ElementTransformUtils.RotateElement(docs.Doc, fi.Id, line, Math.PI / 2);

            Zenvavan.Meltaria.Tools.RotateUnit.UnitBusbar.Create(fi).Rotate(repo);
           
            
            // With no connected neighbour there is nothing to move onto or reconnect.
            if (con1 == null)
                return;
            // Uses the other connector of this fitting.
            con1 = cns.FirstOrDefault(e => e.Id != con1.Id);
            // Vector from this fitting's other connector to the neighbour's connector; moving by
            // it places both on one point before ConnectTo is called.
            var move = (con2.Origin - con1.Origin);
            move = move.Normalize() * move.GetLength();
            ElementTransformUtils.MoveElement(docs.Doc, fi.Id, move);
            con2.ConnectTo(con1);
        }

        /// <summary>
        /// Picks the first connected connector. If t.BasisX points from that connector toward
        /// t.Origin, the axis runs along t.BasisX through t.Origin; otherwise it runs along vector
        /// through the connector. Example: with origin (0,0,0), a connector at (-1,0,0) and BasisX
        /// (1,0,0), the direction is (1,0,0), which matches, so the axis lies on X. A connector at
        /// (1,0,0) gives (-1,0,0) instead, and the axis then goes through (1,0,0).
        /// </summary>
        protected internal override Line GetAxis()
        {
            Connector link = null;
            foreach (var item in cns)
            {
                if (item.IsConnected)
                {
                    link = item;
                    break;
                }
            }
            if (link != null)
            {
                if (t.BasisX.IsAlmostEqualTo((t.Origin - link.Origin).Normalize(), 1e-9))
                {
                    return Line.CreateBound(t.Origin, t.Origin + t.BasisX);
                }
                else
                {
                    return Line.CreateBound(link.Origin, link.Origin + vector);
                }
            }
            else
            {
                return Line.CreateBound(t.Origin, t.Origin + t.BasisX);
            }
        }
    }
    public class KombiLeft : Kombi
    {
        public KombiLeft(FamilyInstance fi) : base(fi)
        {
            vector = t.BasisZ;
        }
    }
    public class KombiRight : Kombi
    {
        public KombiRight(FamilyInstance fi) : base(fi)
        {
            vector = t.BasisZ.Negate();
        }
    }
}
