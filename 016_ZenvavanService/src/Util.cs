using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Zenvavan.RevitRibbonUtility;

namespace Zenvavan.Service
{
    public static class Util
    {
        /// <summary>
        /// The connectors of a family instance or of a curve element such as a cable tray, sorted
        /// by Id; an element without connectors gives an empty list.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            ConnectorManager cm = (element as FamilyInstance)?.MEPModel?.ConnectorManager ?? (element as MEPCurve)?.ConnectorManager;
            return cm == null ? new List<Connector>() : cm.GetConnectors();
        }

        /// <summary>
        /// The other element physically joined at this connector, or null when it is free.
        /// </summary>
        public static Element GetReferenceOfConnector(Connector connector)
        {
            foreach (Connector other in connector.AllRefs)
            {
                if (other.Owner.Id != connector.Owner.Id && (other.ConnectorType == ConnectorType.End || other.ConnectorType == ConnectorType.Curve))
                {
                    return other.Owner;
                }
            }
            return null;
        }

        public static double MmToFoot(double mm)
        {
            return mm / 304.8;
        }

        public static double FootToMm(double foot)
        {
            return foot * 304.8;
        }

        /// <summary>
        /// True when the direction runs up or down along Z.
        /// </summary>
        public static bool IsVertical(XYZ direction)
        {
            return Math.Abs(direction.X) < 1e-07 && Math.Abs(direction.Y) < 1e-07;
        }

        /// <summary>
        /// Needs an open transaction on the document.
        /// </summary>
        public static void Delete(Document doc, ICollection<Element> elements)
        {
            doc.Delete(elements.Select(e => e.Id).ToList());
        }

        public static BitmapSource ConvertFromImage(Bitmap image)
        {
            return BitmapSourceConverter.ConvertFromImage(image);
        }
    }
}
