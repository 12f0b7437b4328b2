/*
 * Reorients a busbar fitting and reports its connector directions. Order flips the integer Neutral
 * parameter. Rotate reads the Rotated flag to choose one of two pairs of rotations about the
 * instance's own Z and Y axes, then toggles that flag. On the way back it also toggles Neutral,
 * and it swaps As and Bs on IsSpecial elements. It then regenerates the document and moves the
 * element so its last connector sits where its first connector started. ConnectorVectors turns the
 * first two connectors into Vector records, filtered by connection state.
 */
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;
using System.Collections.Generic;
using System.Linq;

namespace Zenvavan.Meltaria.Tools.RotateUnit
{
    public class KombiLeft : UnitBusbar
    {
        public KombiLeft(FamilyInstance fi) : base(fi)
        {
        }

        public override void Order(IRepository repo)
        {
            // Only a value of exactly 1 becomes 0; 0 or any other value becomes 1, so 1 → 0, 0 → 1
            // and 2 → 1.
            var neutralField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid);
            var neutralValue = neutralField.AsInteger();
            Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid)
                .Set(neutralValue == 1 ? 0 : 1);
        }

        public override void Rotate(IRepository repo)
        {
            var rotatedField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Rotated.Guid);
            // Without the Rotated parameter the method returns before touching geometry or any
            // parameter.
            if (rotatedField == null)
                return;
            //Получаем вектор от первого коннектора
            var originVector = currentBusbar.GetConnectors().First().Origin;

            //Проверка повернут ли элемент и в зависимости от этого выполнение поворота
            if (rotatedField.AsInteger() == 0)
            {
                // The transform is read once, so both rotations use axes from the pose before
                // turning; the Y call does not see BasisY after the Z half turn. Here the order is
                // Z by −π, then Y by +π/2.
                var tr = currentBusbar.GetTotalTransform();
                RotateAroundCentroid(tr, -System.Math.PI,
                             tr.BasisZ);
                RotateAroundCentroid(tr, System.Math.PI * 0.5,
                           tr.BasisY);


                rotatedField.Set(1);
            }
            else
            {
                // Reverses the other branch: opposite signs, in reverse order, Y by −π/2 first and
                // then Z by +π.
                var tr = currentBusbar.GetTotalTransform();
                RotateAroundCentroid(tr, -System.Math.PI * 0.5,
                          tr.BasisY);
                RotateAroundCentroid(tr, System.Math.PI,
                            tr.BasisZ);


                rotatedField.Set(0);

                var neutralField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid);
                var neutralValue = neutralField.AsInteger();
                Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Neutral.Guid)
                    .Set(neutralValue == 1 ? 0 : 1);
            }
            //проверка на то, является ли элемент особым, если да, то меняются параметры 
            if (Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.IsSpecial.Guid).AsInteger() == 1)
            {
                // Both values are read before either Set call; otherwise the second write would
                // copy the value just written rather than the original.
                var aField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.As.Guid);
                var bField = Service.Utility.GetParameter2(currentBusbar, M_ParameterSet.Bs.Guid);

                var aValue = aField.AsDouble();
                var bValue = bField.AsDouble();
                aField.Set(bValue);
                bField.Set(aValue);
            }

            // Regenerate makes the connectors report their post-rotation positions; without it the
            // last connector would still give its old origin and the shift would be wrong.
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

                // With isConnected true only connected connectors are kept, with false only free
                // ones. Connector 0 points from the instance origin out through the connector,
                // with instance Z as up; connector 1 points along negative Z with Y as up.
                if (isConnected ? connectors[0].IsConnected : !connectors[0].IsConnected)
                {
                    vector.Direction = (connectors[0].Origin - transform.Origin).Normalize();
                    vector.Origin = connectors[0].Origin;
                    vector.UpDirection = transform.BasisZ;

                    connectorVectors.Add(vector);
                }
                if (isConnected ? connectors[1].IsConnected : !connectors[1].IsConnected)
                {
                    vector = new Vector
                    {
                        Direction = transform.BasisZ.Negate(),
                        Origin = connectors[1].Origin,
                        UpDirection = transform.BasisY
                    };

                    connectorVectors.Add(vector);
                }

                vector = null;
                // Nothing matched or no connectors both give null, never an empty list, so callers
                // must check for null.
                return connectorVectors.Count > 0 ? connectorVectors : null;
            }
            else
            {
                return null;
            }
        }
    }
}
