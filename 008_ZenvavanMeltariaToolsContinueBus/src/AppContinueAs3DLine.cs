/*
 * Extends a Meltaria busbar line from a selected fitting in Revit. It draws temporary guide lines
 * out of the fitting's connectors, lets the user pick a point on one of them, and creates a cable
 * tray from that connector to the point. The tray gets the fitting's line name, is rotated, and is
 * connected to the fitting's free connector at the start. All edits share one transaction inside a
 * transaction group, and the guide lines are deleted before commit. Any return before the commit
 * disposes both uncommitted, so Revit rolls everything back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI.Selection;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Meltaria.Tools.ContinueBusbar.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.RotateUnit;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;




namespace Zenvavan.Meltaria.Tools.ContinueBusbar
{
    public class AppContinueAs3DLine : AppBase
    {
        public override void Execute()
        {
            // Length of each guide line along its connector direction, in Revit internal units; a
            // longer line gives the user more room to pick the tray's end point.
            double length = 100;
            XYZ point = null;
            VectorBusbar vectorBusbar = null;
            var vectorBusbars = new List<VectorBusbar>();

            using (Operator pool = new Operator())
            {
                
                CachedDocs.RunExt(docs =>
                {
                    // Selection and validation run through the pool, and the state check stops the
                    // command if either step did not leave the pool running.
                    pool.RunOperation(new SelectFittingElement(docs, "Выберите элемент линии шинопровода Meltaria, что бы изменить параметры"), out Element elementInput);
                    pool.RunOperation(new CheckIsValidSelectionBusbur(docs, elementInput));
                    if (pool.GetState() != State.Run)
                        return;

                    // AsString may give null; the null-conditional Trim keeps it null, so the
                    // empty check below catches both a missing value and whitespace.
                    var name = elementInput.get_Parameter(M_ParameterSet.LineName.Guid).AsString()?.Trim();
                    if (string.IsNullOrEmpty(name))
                    {
                        MessageBox.Show($"Значение параметра \"{ M_ParameterSet.LineName.Name}\"не должно быть пустым или состоять из пробелов.", @"Внимание!");
                        return;
                    }


                    // A valid selection that is not a FamilyInstance falls through, and the
                    // command ends without changes.
                    if (elementInput is FamilyInstance instance)
                    {
                        // Width and height are read once here; they size the tray type and the
                        // tray, and are passed again to the final rotation step.
                        var wide = instance.get_Parameter(M_ParameterSet.Width.Guid).AsDouble();
                        var height = instance.get_Parameter(M_ParameterSet.Height.Guid).AsDouble();

                        // The group lets the single inner transaction be merged into one undo
                        // entry by Assimilate at the end.
                        using (var transGroup = new TransactionGroup(docs.Doc, "Продолжить по линии"))
                        {
                            transGroup.Start();
                            using (Transaction transaction = new Transaction(docs.Doc, "Продолжить по линии"))
                            {
                                transaction.Start();



                                // Each returned vector becomes one guide line; a null result
                                // leaves the list empty, and the command returns at the else
                                // branch below.
                                var vectors = UnitBusbar.Create(instance).ConnectorVectors(false); ;


                                if (vectors != null)
                                {


                                    foreach (var vector in vectors)
                                    {
                                        // The sketch plane's normal is the connector's up
                                        // direction, so the guide line only lies in it when
                                        // Direction is perpendicular to UpDirection.
                                        var plane = Plane.CreateByNormalAndOrigin(vector.UpDirection, vector.Origin);
                                        var modelCurve = docs.Doc.Create.NewModelCurve
                                            (Line.CreateBound(vector.Origin, vector.Origin + vector.Direction * length), SketchPlane.Create(docs.Doc, plane));


                                        vectorBusbars.Add(new VectorBusbar
                                        {
                                            Vector = vector,
                                            Point = vector.Origin,
                                            ModelCurve = modelCurve

                                        });



                                    }




                                }


                                if (vectorBusbars.Count > 0)
                                {

                                    // Regenerating before the pick makes the guide curves, created
                                    // in the still-open transaction, available for the pick that
                                    // follows.
                                    docs.Doc.Regenerate();



                                    // PickObject throws when the user cancels; the catch returns,
                                    // and the using blocks roll back the transaction and then the
                                    // group, so the guide lines disappear.
                                    try
                                    {
                                        // The filter allows only the guide curves created above,
                                        // so the picked point is always on one of them.
                                        Reference objRef = docs.Selection.PickObject(ObjectType.PointOnElement, new PickFilter(docs.Doc, vectorBusbars.Select(c => c.ModelCurve.Id), BuiltInCategory.OST_Lines), "Выделите точку на прямой");
                                        point = objRef.GlobalPoint;
                                        // Project gives the closest point on each guide curve; a
                                        // distance under 0.001 identifies the curve the user
                                        // clicked. If none matches, vectorBusbar stays null and
                                        // the later else branch returns.
                                        vectorBusbar = vectorBusbars.FirstOrDefault(e =>
                                        {
                                            var intersectionResult = e.ModelCurve.GeometryCurve.Project(point);

                                            if (intersectionResult != null && intersectionResult.XYZPoint != null)
                                            {
                                                double dist = (intersectionResult.XYZPoint - point).GetLength();
                                                if (dist < 0.001)
                                                {
                                                    return true;
                                                }
                                            }

                                            return false;
                                        });
                                    }
                                    catch
                                    {
                                        return;
                                    }



                                }
                                else
                                {
                                    return;
                                }

                                if (vectorBusbar != null)
                                {
                                    // The chain gets or creates a tray type, sets its sizes from
                                    // the width, and draws the tray from the connector origin to
                                    // the picked point. It then adjusts the tray's roll in the
                                    // lambda.
                                    pool.RunOperation(new GetOrCreateConduitType(docs)
                                    , out CableTrayType cableTrayType
                                    ).RunOperation(new SetCableTraySIZES(docs, wide)
                                    ).RunOperation(new CreateConduit(docs, cableTrayType, wide, height, vectorBusbar.Point, point)
                                    , out CableTray cable
                                    ).RunOperation(poo2 =>
                                    {
                                        // Negative Z values also pass this test, so only a tray
                                        // whose normal points clearly upward is left unrotated
                                        // here.
                                        if (cable.CurveNormal.Z < 0.001)
                                        {
                                            var line = Line.CreateBound(vectorBusbar.Vector.Origin, vectorBusbar.Vector.Origin + vectorBusbar.Vector.Direction);

                                            // Example: with perpendicular normals the dot is 0, so
                                            // the angle is +π/2, and the rotation at the end is
                                            // π/2 − π/2 = 0.
                                            double angle = AngleBetween(cable.CurveNormal, vectorBusbar.Vector.UpDirection);

                                            // The up direction is rotated by the signed angle
                                            // about the connector axis and compared with the tray
                                            // normal. A dot product outside the open range (1e-6,
                                            // 1) in magnitude switches the rotation axis to the
                                            // opposite direction.
                                            var dot = Transform.CreateRotationAtPoint(line.Direction, angle, vectorBusbar.Vector.UpDirection).OfVector(vectorBusbar.Vector.UpDirection).DotProduct(cable.CurveNormal);

                                            if (!(Math.Abs(dot) > 1.0e-06 && Math.Abs(dot) < 1.0))
                                            {
                                                line = Line.CreateBound(vectorBusbar.Vector.Origin, vectorBusbar.Vector.Origin + vectorBusbar.Vector.Direction.Negate());

                                            }
                                            // The rotation is about the connector axis through the
                                            // connector origin, so the tray's start stays at the
                                            // fitting's connector.
                                            ElementTransformUtils.RotateElement(docs.Doc, cable.Id, line, angle - Math.PI / 2);

                                        }

                                    });




                                    cable.get_Parameter(M_ParameterSet.LineName.Guid).Set(name);

                                    // Only a fitting connector within 0.001 of the tray's start
                                    // that is still unconnected is joined. A tray connector must
                                    // also lie at that point, or no connection is made.
                                    foreach (var connectorBusbar in instance.GetConnectors())
                                    {
                                        if (connectorBusbar.Origin.IsAlmostEqualTo(vectorBusbar.Point, 0.001) && !connectorBusbar.IsConnected)
                                        {


                                            var conneector = cable.GetConnectors().FirstOrDefault(e => e.Origin.IsAlmostEqualTo(vectorBusbar.Point, 0.001));
                                            if (conneector != null)
                                            {
                                                connectorBusbar.ConnectTo(conneector);

                                            }


                                        }


                                    }


                                    pool.RunOperation(new RotateCable(docs.Doc, cable, height, wide));



                                    // The guide curves are deleted inside the same transaction, so
                                    // only the tray and its connection remain after commit.
                                    var elementIds = vectorBusbars.Select(e => e.ModelCurve.Id)?.ToArray();
                                    if (elementIds != null)
                                        docs.Doc.Delete(elementIds);




                                    transaction.Commit();
                                    transGroup.Assimilate();
                                }
                                else
                                {
                                    return;
                                }


                            }
                        }
                    }
                });





            }
        }

        /// <summary>
        /// AngleTo returns a value from 0 to π; the sign is made negative when the vectors point
        /// into opposite half-spaces, giving a result from −π to π.
        /// </summary>
        private double AngleBetween(XYZ norm1, XYZ norm2)
        {
            double angle = norm1.AngleTo(norm2);
            if (norm1.DotProduct(norm2) < 0)
            {
                return -angle;
            }
            return angle;
        }

    }
}
