/*
 * Builds Revit push-button data for an external command: the constructor records the command
 * type's full name and assembly path, which GetAbstractData combines with the name, text and any
 * images already set.
 */
using System;
using System.Drawing;
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility.Button
{
    public class PushButtonData : ButtonData
    {
        public PushButtonData (string name, string text, Type externalCommandType) :
            base(name, text)
        {
            // A null type leaves the class name and assembly path unset here.
            if (externalCommandType != null)
            {
                _className = externalCommandType.FullName;
                _assemblyLocation = externalCommandType.Assembly.Location;
            }
        }

        protected override RibbonItemData GetAbstractData()
        {
            var returnData = new Autodesk.Revit.UI.PushButtonData(
                _name, _text, _assemblyLocation, _className);

            // Images must be set before GetAbstractData runs to be included.
            if (_largeImage != null)
                returnData.LargeImage = _largeImage;

            if (_smallImage != null)
                returnData.Image = _smallImage;

            return returnData;
        }

        public void SetLargeImage(Bitmap largeImage)
        {
            _largeImage = BitmapSourceConverter.ConvertFromImage(largeImage);
        }
    }
}
