/*
 * Builder for one stacked ribbon row of at most three items. Push buttons, split buttons and combo
 * boxes are stored as dictionary entries: the key describes the item and the value holds its
 * members, null for a plain push button. PanelRibbon.CreateStackedItems reads ItemsCount and the
 * entries by position to build the Revit row and attach members.
 */
using System;
using System.Collections.Generic;
using Zenvavan.RevitRibbonUtility.Button;

namespace Zenvavan.RevitRibbonUtility
{
	public class StackedItem : UtilityPushButton<StackedItem>
	{
		private readonly PanelRibbon _panel;

		private readonly Dictionary<IButtonData, IList<IButtonData>> _buttons;

		public StackedItem(PanelRibbon panel)
		{
			_panel = panel;
			_buttons = new Dictionary<IButtonData, IList<IButtonData>>();
		}

		protected override StackedItem CreateButton(string name, string title, Type externalCommandType, Action<PushButtonData> action)
		{
			// The guard runs before the callback, so a fourth creation throws.
			if (this.Buttons.Count == 3)
				throw new InvalidOperationException("You cannot create more than three items in the StackedItem");

			var data = new PushButtonData(name, title, externalCommandType);

			if (action != null)
			{
				action(data);

				// Hidden buttons are dropped, so the row can end up with fewer items than calls
				// made.
				if (data.IsVisible)
					Buttons.Add(data, null);
			}

			return this;
		}

		public StackedItem CreateSplitButton(Action<PushButtonsList> action)
		{
			if (this.Buttons.Count == 3)
				throw new InvalidOperationException("You cannot create more than three items in the StackedItem");

			if (action != null)
			{
				var data = new PushButtonsList(this._panel);

				action(data);

				// GUIDs fill both the name and the text. The entry is added even when the callback
				// collected no members.
				Buttons.Add(new PullButtonData(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), null), data.Buttons);
			}

			return this;
		}

		public StackedItem CreateComboBox(Action<ComboBoxItem> action)
		{
			if (this.Buttons.Count == 3)
				throw new InvalidOperationException("You cannot create more than three items in the StackedItem");

			if (action != null)
			{
				var data = new ComboBoxItem(this._panel);

				action(data);

				// Text is null because only the name goes into Revit's ComboBoxData. The handlers
				// are copied after the callback has registered them.
				Buttons.Add(new ComboButtonData(Guid.NewGuid().ToString(), null)
				{
					CurrentChanged = data.CurrentChanged,
					DropDownClosed = data.DropDownClosed,
					DropDownOpened = data.DropDownOpened
				}, data.Buttons);
			}

			return this;
		}

		protected internal int ItemsCount => Buttons.Count;

		protected internal Dictionary<IButtonData, IList<IButtonData>> Buttons => _buttons;
	}
}
