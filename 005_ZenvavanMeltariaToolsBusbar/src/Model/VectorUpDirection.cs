/*
 * Works out a direction vector and an up vector for one connector of a busbar fitting, taking both
 * from the instance's total transform. The busbar type code, read from the symbol parameter,
 * chooses the rule. The constructor only stores the transform and the type. The first read of
 * Direction or X builds a second, bare instance that holds both vectors and caches it, and each
 * property then caches its own value from it.
 */
using System;
using Zenvavan.Meltaria.Tools.Model;
using Autodesk.Revit.DB;

namespace Zenvavan.Meltaria.Tools.Busbar.Model
{
    internal class VectorUpDirection
    {
        private FamilyInstance familyInstance;
        private BusbarType busbarType;

        Transform transform;
        Connector connector;

        XYZ direction;
        XYZ up;

        /// <summary>
        /// Bare result instance built by GetVecotr; it is created once and shared by both
        /// properties.
        /// </summary>
        VectorUpDirection _vector;

        public VectorUpDirection(FamilyInstance fi, Connector con)
        {
            familyInstance = fi;
            connector = con;
            transform = fi.GetTotalTransform();
            busbarType = (BusbarType)fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid).AsInteger();
        }

        /// <summary>
        /// Used only for result instances, which have no connector or transform, so both vectors
        /// must be set in their initializers; their getters fall back to GetVecotr whenever a value
        /// is null.
        /// </summary>
        VectorUpDirection()
        {
        }

        public XYZ Direction
        {
            get => direction ?? (direction = _Vector.Direction);
            private set => direction = value;
        }

        /// <summary>
        /// Returns the up vector, which every branch takes from the transform's BasisX.
        /// </summary>
        public XYZ X
        {
            get => up ?? (up = _Vector.up);
            private set => up = value;
        }

        VectorUpDirection _Vector => _vector ?? (_vector = GetVecotr());

        VectorUpDirection GetVecotr()
        {
            // Every type code below 200, and every code not listed below, takes the plain path:
            // from the family origin to the connector.
            if ((int)busbarType < 200)
            {
                return new VectorUpDirection()
                {
                    Direction = connector.Origin - transform.Origin,
                    up = transform.BasisX,
                };
            }

            // Only codes of 200 and above reach this switch, and the listed codes share the
            // default rule.
            switch (busbarType)
            {
                case BusbarType._210:
                case BusbarType._221:
                case BusbarType._310:
                case BusbarType._321:
                case BusbarType._520:
                case BusbarType._523:
                case BusbarType._530:
                case BusbarType._533:
                case BusbarType._540:
                case BusbarType._543:
                case BusbarType._561:
                case BusbarType._563:
                case BusbarType._571:
                case BusbarType._573:
                default:
                    return new VectorUpDirection()
                    {
                        Direction = connector.Origin - transform.Origin,
                        up = transform.BasisX,
                    };
                // If the connector lies on the -BasisX side of the origin, the origin-to-connector
                // vector is kept; otherwise it is replaced by BasisX itself. For example, with
                // BasisX (1,0,0) and the connector at origin + (0,1,0), the reversed unit vector
                // (0,-1,0) differs from BasisX, so Direction becomes connector - (connector -
                // BasisX) = (1,0,0).
                case BusbarType._410:
                case BusbarType._420:
                {
                    XYZ vec = connector.Origin - transform.Origin;
                    if (!vec.Negate().Normalize().IsAlmostEqualTo(transform.BasisX))
                    {
                        var v = connector.Origin + transform.BasisX.Negate();
                        vec = connector.Origin - v;
                    }

                    return new VectorUpDirection()
                    {
                        Direction = vec,
                        up = transform.BasisX,
                    };
                }
                // Same test as above, but the fallback is -BasisZ, because connector - (connector
                // + BasisZ) = -BasisZ.
                case BusbarType._433:
                {
                    XYZ vec = connector.Origin - transform.Origin;
                    if (!vec.Negate().Normalize().IsAlmostEqualTo(transform.BasisX))
                    {
                        var v = connector.Origin + transform.BasisZ;
                        vec = connector.Origin - v;
                    }

                    return new VectorUpDirection()
                    {
                        Direction = vec,
                        up = transform.BasisX,
                    };
                }
                // Same test again; here the fallback works out to +BasisZ.
                case BusbarType._431:
                {
                    XYZ vec = connector.Origin - transform.Origin;
                    if (!vec.Negate().Normalize().IsAlmostEqualTo(transform.BasisX))
                    {
                        var v = connector.Origin + transform.BasisZ.Negate();
                        vec = connector.Origin - v;
                    }

                    return new VectorUpDirection()
                    {
                        Direction = vec,
                        up = transform.BasisX,
                    };
                }
                // There is no test here, so Direction is always +BasisZ whatever the connector
                // position.
                case BusbarType._713:
                case BusbarType._714:
                case BusbarType._715:
                {
                    XYZ p = connector.Origin + transform.BasisZ.Negate();
                    var q = connector.Origin - p;
                    return new VectorUpDirection()
                    {
                        Direction = q,
                        up = transform.BasisX
                    };
                }
                // Always -BasisZ, the mirror of the case above.
                case BusbarType._710:
                case BusbarType._711:
                case BusbarType._712:
                {
                    XYZ p = connector.Origin + transform.BasisZ;
                    var q = connector.Origin - p;
                    return new VectorUpDirection()
                    {
                        Direction = q,
                        up = transform.BasisX
                    };
                }
            }
        }
    }
}
