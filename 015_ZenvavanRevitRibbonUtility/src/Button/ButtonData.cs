/*
 * Shared base for the library's ribbon item descriptions. Setters only store images, tooltip, long
 * description and contextual help. GetData asks the subclass for the Revit RibbonItemData and then
 * copies over only the optional values that were actually set.
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility.Button
{
	public abstract class ButtonData : IButtonData
	{
		protected internal readonly string _name;
		protected internal readonly string _text;

		protected string _className;
		protected BitmapSource? _largeImage;
		protected BitmapSource? _smallImage;
		protected string? _description;
		protected string? _assemblyLocation;
		protected string? _toolTip;
		protected ContextualHelp? _contextualHelp;

		public bool IsVisible { get; set; } = true;

		public ButtonData(string name, string text)
		{
			_name = name;
			_text = text;
		}

		public BitmapSource? Image => _smallImage;
		public BitmapSource? LargeImage => _largeImage;

		/// <summary>
		/// The subclass builds the Revit object first; the null checks leave Revit's own values in
		/// place when nothing was set.
		/// </summary>
		public virtual RibbonItemData GetData()
		{
			var data = GetAbstractData();

			if (_toolTip != null) data.ToolTip = _toolTip;
			if (_description != null) data.LongDescription = _description;
			if (_contextualHelp != null) data.SetContextualHelp(_contextualHelp);

			return data;
		}

		public void SetSmallImage(Bitmap smallImage)
		{
			// Small images are always scaled to 16x16. A null bitmap leaves the small image null.
			_smallImage = BitmapSourceConverter.ConvertFromImage(smallImage, 16);
		}

		public void SetToolTip(string toolTip)
		{
			_toolTip = toolTip;
		}

		public void SetLongDescription(string description)
		{
			_description = description;
		}

		public void SetContextualHelp(ContextualHelpType contextualHelpType, string helpPath)
		{
			_contextualHelp = new ContextualHelp(contextualHelpType, helpPath);
		}

		/// <summary>
		/// Shares _contextualHelp with SetContextualHelp, so whichever of the two is called last
		/// wins.
		/// </summary>
		public void SetHelpUrl(string url)
		{
			_contextualHelp = new ContextualHelp(ContextualHelpType.Url, url);
		}

		protected abstract RibbonItemData GetAbstractData();
	}
}
