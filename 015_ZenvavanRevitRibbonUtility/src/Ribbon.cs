/*
 * Entry point over a Revit UIControlledApplication. GetApplication wraps it, and Tab reuses a tab
 * whose title matches or creates one, then returns a Tab wrapper.
 */
using System;
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility
{
	public class Ribbon
	{
		private readonly Autodesk.Windows.RibbonControl _ribbonControl;

		private Ribbon(UIControlledApplication application)
		{
			Application = application;

			// The internal ribbon control is needed to list existing tabs; without it,
			// construction fails with NotSupportedException.
			_ribbonControl = UIFramework.RevitRibbonControl.RibbonControl; 

			if (_ribbonControl == null) throw new NotSupportedException("Could not initialize Revit ribbon control");
		}

		public static Ribbon GetApplication(UIControlledApplication application)
		{
			return new Ribbon(application);
		}

		internal UIControlledApplication Application { get; }

		public Tab Tab(string tabTitle)
		{
			foreach (var ribbonTab in _ribbonControl.Tabs)
			{
				// An exact, case-sensitive title match returns early and skips CreateRibbonTab.
				if (ribbonTab.Title.Equals(tabTitle)) return new Tab(this, tabTitle);
			}

			Application.CreateRibbonTab(tabTitle);

			return new Tab(this, tabTitle);
		}

		public Tab Tab(Autodesk.Revit.UI.Tab systemTab)
		{
			return new Tab(this, systemTab);
		}
	}
}
