/*
 * Gathers combo box members built by a caller callback. Each member is created, configured by the
 * callback, and kept only if it is still visible afterward.
 */
using System;
using System.Collections.Generic;
using Zenvavan.RevitRibbonUtility.Button;

namespace Zenvavan.RevitRibbonUtility
{
	public class ComboMemberButtonList
	{
		private readonly PanelRibbon _panel;

		private IList<ComboMemberData> _buttons;

		public ComboMemberButtonList(PanelRibbon panel)
		{
			_panel = panel;
			_buttons = new List<ComboMemberData>();
		}

		public ComboMemberButtonList CreateButton(string title, Action<ComboMemberData> action)
		{
			// A new GUID string serves as the name, so each call gets a distinct name.
			return CreateButton(Guid.NewGuid().ToString(), title, action);
		}

		public ComboMemberButtonList CreateButton(string name, string title, Action<ComboMemberData> action)
		{
			var data = new ComboMemberData(name, title);

			// With a null action the member is created but never added.
			if (action != null)
			{
				action(data);

				if (data.IsVisible) Buttons.Add(data);
			}

			return this;
		}

		protected internal IList<ComboMemberData> Buttons => _buttons;
	}
}
