/*
 * Collects the members and event handlers for one stacked combo box. CreateGroup runs a caller
 * callback on a fresh ComboMemberButtonList, stamps each collected member with the group name, and
 * appends it here. The Event_ methods chain handlers onto the delegates.
 * StackedItem.CreateComboBox later copies the delegates and the member list into a
 * ComboButtonData. Every method returns this, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI.Events;
using Zenvavan.RevitRibbonUtility.Button;

namespace Zenvavan.RevitRibbonUtility
{
	public class ComboBoxItem
	{
		private readonly PanelRibbon _panel;

		private readonly IList<IButtonData> _buttons;

		protected internal EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged { get; set; } = (_, __) => { };
		protected internal EventHandler<ComboBoxDropDownClosedEventArgs> DropDownClosed { get; set; } = (_, __) => { };
		protected internal EventHandler<ComboBoxDropDownOpenedEventArgs> DropDownOpened { get; set; } = (_, __) => { };

		public ComboBoxItem(PanelRibbon panel)
		{
			_panel = panel;
			_buttons = new List<IButtonData>();
		}

		public ComboBoxItem CreateGroup(string groupName, Action<ComboMemberButtonList> action)
		{
			// With a null action nothing is added and the group name is ignored.
			if (action != null)
			{
				var memberData = new ComboMemberButtonList(_panel);

				action(memberData);

				foreach (var data in memberData.Buttons)
				{
					data.GroupName = groupName;

					this.Buttons.Add(data);
				}
			}

			return this;
		}

		public ComboBoxItem Event_Changed(EventHandler<ComboBoxCurrentChangedEventArgs> handler)
		{
			// Delegate combination: repeated calls keep every handler, and they run in the order
			// they were added, after the initial no-op.
			this.CurrentChanged += handler;

			return this;
		}

		public ComboBoxItem Event_Closed(EventHandler<ComboBoxDropDownClosedEventArgs> handler)
		{
			this.DropDownClosed += handler;

			return this;
		}

		public ComboBoxItem Event_Opened(EventHandler<ComboBoxDropDownOpenedEventArgs> handler)
		{
			this.DropDownOpened += handler;

			return this;
		}

		protected internal IList<IButtonData> Buttons => _buttons;
	}
}
