/*
 * Wraps a ribbon tab, identified either by a custom name or by a Revit system tab. Panel looks for
 * a panel with the given title on that tab, reusing it if found and creating it otherwise.
 */
using Autodesk.Revit.UI;

namespace Zenvavan.RevitRibbonUtility
{
	public class Tab
	{
		private readonly Ribbon _ribbon;
		private readonly Autodesk.Revit.UI.Tab? _systemTab;

		/// <summary>
		/// Stays null for a system tab, which is why the lookups branch on _systemTab.
		/// </summary>
		protected internal string Name { get; }

		public Tab(Ribbon ribbon, string name)
		{
			_ribbon = ribbon;
			Name = name;
		}

		public Tab(Ribbon ribbon, Autodesk.Revit.UI.Tab systemTab)
		{
			_ribbon = ribbon;
			_systemTab = systemTab;
		}

		public PanelRibbon Panel(string panelTitle)
		{
			foreach (var ribbonTab in _systemTab == null
				? this._ribbon.Application.GetRibbonPanels(Name)
				: this._ribbon.Application.GetRibbonPanels(_systemTab.Value))
			{
				if (ribbonTab.Name.Equals(panelTitle))
				{
					// A reused panel gets a separator first, setting new items apart from the
					// existing ones.
					ribbonTab.AddSeparator();

					return new PanelRibbon(this, ribbonTab);
				}
			}

			var createdPanel = _systemTab == null
				? _ribbon.Application.CreateRibbonPanel(Name, panelTitle)
				: _ribbon.Application.CreateRibbonPanel(_systemTab.Value, panelTitle);

			return new PanelRibbon(this, createdPanel);
		}
	}
}
