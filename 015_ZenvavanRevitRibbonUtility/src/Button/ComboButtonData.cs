/*
 * Describes a combo box inside a stacked ribbon row. It builds a Revit ComboBoxData from the name
 * alone and carries three handlers that PanelRibbon attaches to the created ComboBox.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Zenvavan.RevitRibbonUtility.Button
{
	internal class ComboButtonData : ButtonData
	{
		/// <summary>
		/// Handlers start as no-op lambdas, so they can be combined or subscribed without null
		/// checks.
		/// </summary>
		protected internal EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged { get; set; } = (_, __) => { };
		protected internal EventHandler<ComboBoxDropDownClosedEventArgs> DropDownClosed { get; set; } = (_, __) => { };
		protected internal EventHandler<ComboBoxDropDownOpenedEventArgs> DropDownOpened { get; set; } = (_, __) => { };

		public ComboButtonData(string name, string text) : base(name, text)
		{
		}

		protected override RibbonItemData GetAbstractData()
		{
			return new ComboBoxData(_name);
		}
	}
}
