/*
 * Follows the same workflow as the left-hand fitting, with different geometry. Order toggles
 * Neutral. Rotate applies a Z half turn and a Y quarter turn and flips the Rotated flag. It also
 * toggles Neutral on the way back and swaps As and Bs for IsSpecial elements. It then shifts the
 * element so its last connector lands on the first connector's starting point. ConnectorVectors
 * reports the first two connectors by connection state, with connector 1 pointing along positive
 * Z.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class KombiRight : UnitBusbar
    {
        public KombiRight(FamilyInstance fi) : base(fi) {}

        public override void Order(IRepository repo)
        {
            // 1 becomes 0; any other value, including 0, becomes 1.
            var neutralField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid);
            var neutralValue = neutralField.AsInteger();
            Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid)
                .Set(neutralValue == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            var rotatedField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Rotated.Guid);
            // A missing Rotated parameter stops the method before any change is made.
            if (rotatedField == null)
                return;
            //Получаем вектор от первого коннектора
            var originVector = currentBusbar.GetConnectors().First().Origin;

            //Проверка повернут ли элемент и в зависимости от этого выполнение поворота
            if (rotatedField.AsInteger() == 0)
            {
                // Both branches call RotateAroundCentroid with the same pair, Z by −π then Y by
                // −π/2. Each uses axes read from the transform taken before the first turn. Only
                // the flag value written and the Neutral toggle differ.
                var tr = currentBusbar.GetTotalTransform();
                RotateAroundCentroid(tr, -System.Math.PI,
                             tr.BasisZ);
                RotateAroundCentroid(tr, -System.Math.PI * 0.5,
                            tr.BasisY);


                rotatedField.Set(1);
            }
            else
            {
                var tr = currentBusbar.GetTotalTransform();
                RotateAroundCentroid(tr, -System.Math.PI,
                          tr.BasisZ);
                RotateAroundCentroid(tr, -System.Math.PI * 0.5,
                          tr.BasisY);
                

                rotatedField.Set(0);

                // Neutral is toggled only when Rotated goes from 1 back to 0, so one full
                // there-and-back cycle changes it once.
                var neutralField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid);
                var neutralValue = neutralField.AsInteger();
                Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid)
                    .Set(neutralValue == 1 ? 0 : 1);
            }
            //проверка на то, является ли элемент особым, если да, то меняются параметры
            if (Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.IsSpecial.Guid).AsInteger() == 1)
            {
                var aField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.As.Guid);
                var bField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Bs.Guid);

                // Reading both doubles first keeps the swap correct: As 3 and Bs 5 become As 5 and
                // Bs 3.
                var aValue = aField.AsDouble();
                var bValue = bField.AsDouble();
                aField.Set(bValue);
                bField.Set(aValue);
            }

            // Regenerating updates connector origins after the rotations and parameter changes.
            // The shift is the first connector before minus the last connector after: first at
            // (0,0,0) and last at (1,2,0) give a move of (−1,−2,0).
            doc.Regenerate();
            //Получаем вектор от последнего коннектора
            var endVector = currentBusbar.GetConnectors().Last().Origin;

            //Находим сдвиг
            var vector = originVector - endVector;
            vector = vector.Normalize() * vector.GetLength();

            //Прикладываем найденый вектор к элементу
            ElementTransformUtils.MoveElement(doc, currentBusbar.Id, vector);
        }
         
        public override IEnumerable<Vector> ConnectorVectors(bool isConnected)
        {
            var connectors = currentBusbar.GetConnectors();
            if (connectors != null && connectors.Count > 0)
            {
                var transform = currentBusbar.GetTotalTransform();

                var connectorVectors = new List<Vector>();

                var vector = new Vector();

                // The filter keeps connected connectors when true and unconnected ones when false.
                if (isConnected ? connectors[0].IsConnected : !connectors[0].IsConnected)
                {
                    // Points from the instance origin through connector 0, with the instance Z
                    // axis as up.
                    vector.Direction = (connectors[0].Origin - transform.Origin).Normalize();
                    vector.Origin = connectors[0].Origin;
                    vector.UpDirection = transform.BasisZ;

                    connectorVectors.Add(vector);
                }
                if (isConnected ? connectors[1].IsConnected : !connectors[1].IsConnected)
                {
                    vector = new Vector
                    {
                        Direction = transform.BasisZ,
                        Origin = connectors[1].Origin,
                        UpDirection = transform.BasisY
                    };

                    connectorVectors.Add(vector);
                }

                vector = null;
                // Returns null, not an empty list, when nothing matches.
                return connectorVectors.Count > 0 ? connectorVectors : null;
            }
            else
            {
                return null;
            }
        }
    }
}
