/*
 * Describes the pulldown used as a split button inside a stacked row, and yields a Revit
 * PulldownButtonData carrying whichever images were set.
 */
using System;
using System.Drawing;
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility.Button
{
	internal class PullButtonData : ButtonData
	{
		/// <summary>
		/// StackedItem passes null here, which leaves the class name and assembly location unset.
		/// </summary>
		public PullButtonData(string name, string text, Type? externalCommandType) : base(name, text)
		{
			if (externalCommandType != null)
			{
				_className = externalCommandType.FullName;
				_assemblyLocation = externalCommandType.Assembly.Location;
			}
		}

		public void SetLargeImage(Bitmap largeImage)
		{
			// Unlike the small image, the large image keeps the bitmap's own size.
			_largeImage = BitmapSourceConverter.ConvertFromImage(largeImage);
		}

		protected override RibbonItemData GetAbstractData()
		{
			var data = new PulldownButtonData(_name, _text);

			if (_largeImage != null) data.LargeImage = _largeImage;
			if (_smallImage != null) data.Image = _smallImage;

			return data;
		}
	}
}
