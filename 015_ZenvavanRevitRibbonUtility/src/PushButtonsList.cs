/*
 * Collects push buttons for a split or pulldown button. Each is configured by the caller's
 * callback and kept only if visible, and PanelRibbon reads Buttons once the callback returns.
 */
using System;
using System.Collections.Generic;
using Zenvavan.RevitRibbonUtility.Button;

namespace Zenvavan.RevitRibbonUtility
{
	public class PushButtonsList : UtilityPushButton<PushButtonsList>
	{
		private readonly PanelRibbon _panel;
		private IList<IButtonData> _buttons;

		public PushButtonsList(PanelRibbon panel)
		{
			_panel = panel;
			_buttons = new List<IButtonData>();
		}

		protected override PushButtonsList CreateButton(string name, string title, Type externalCommandType, Action<PushButtonData> action)
		{
			var data = new PushButtonData(name, title, externalCommandType);

			// A null action collects no button.
			if (action != null)
			{
				action(data);

				if (data.IsVisible) Buttons.Add(data);
			}

			return this;
		}

		protected internal IList<IButtonData> Buttons => _buttons;
	}
}
