/*
 * Fluent wrapper over one Revit ribbon panel. Each Create method first runs the caller's callback
 * on a collecting builder and validates what it gathered; only then does it add real Revit items,
 * so a failed validation adds nothing to the panel. CreateStackedItems makes a second pass over
 * the created items to attach pulldown members, turn on split behaviour through the internal
 * ribbon control, and wire combo box members and events. Every method returns this, and Panel
 * moves to another panel on the same tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Zenvavan.RevitRibbonUtility.Button;
using PushButtonData = Zenvavan.RevitRibbonUtility.Button.PushButtonData;

namespace Zenvavan.RevitRibbonUtility
{
	public class PanelRibbon : UtilityPushButton<PanelRibbon>
	{
		private readonly Tab _tab;
		private readonly RibbonPanel _panel;
		private readonly Autodesk.Revit.UI.Tab? _systemTab;

		public PanelRibbon(Tab tab, RibbonPanel panel)
		{
			_tab = tab;
			_panel = panel;

        }

		internal RibbonPanel Source => _panel;

		internal Tab Tab => _tab;

		/// <summary>
		/// Delegates to the owning Tab, which reuses an existing panel with this title or creates a
		/// new one.
		/// </summary>
		public PanelRibbon Panel(string panelTitle)
		{
			return _tab.Panel(panelTitle);
		}

		public PanelRibbon CreateStackedItems(Action<StackedItem> action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));

			var data = new StackedItem(this);

			IList<RibbonItem> items = new List<RibbonItem>();

			action(data);

			// A stacked row takes two or three items. Zero or one collected item is rejected here,
			// and StackedItem itself refuses a fourth.
			if (data.ItemsCount < 2 || data.ItemsCount > 3) throw new InvalidOperationException("You must create 2 or three items in the StackedItems");

			// Position i in the collected dictionary is matched to items[i] returned by
			// AddStackedItems.
			IButtonData button1 = data.Buttons.ElementAt(0).Key;
			IButtonData button2 = data.Buttons.ElementAt(1).Key;
			KeyValuePair<IButtonData, IList<IButtonData>> button3;

			if (data.ItemsCount == 3)
			{
                button3 = data.Buttons.ElementAt(2);
                
                IButtonData button3Data = button3.Key;

                items = _panel.AddStackedItems(button1.GetData(), button2.GetData(), button3Data.GetData());
			}
			else
			{
				items = _panel.AddStackedItems(button1.GetData(), button2.GetData());
			}

			// The Revit items exist only after AddStackedItems, so members and events can be
			// attached only in this second pass.
			for (var i = 0; data.ItemsCount > i; i++)
			{
				var button = data.Buttons.ElementAt(i);

				IList<IButtonData> members = button.Value;

                button = data.Buttons.ElementAt(i);

                // A PullButtonData key comes from StackedItem.CreateSplitButton, and its collected
                // push buttons become the pulldown's members.
                if (button.Key is PullButtonData)
                {
                    var pulldownButton = items[i] as PulldownButton;

                    foreach (var buttonData in members)
                        pulldownButton.AddPushButton(buttonData.GetData() as Autodesk.Revit.UI.PushButtonData);

                    // Finds the Autodesk.Windows counterpart of the pulldown by an id joined with
                    // "%" from the prefix, tab, panel and item names. It then enables split mode,
                    // so the displayed button follows the current member.
                    var ribbonSplitButton = UIFramework.RevitRibbonControl.RibbonControl.findRibbonItemById(string.Join("%", "CustomCtrl_", "CustomCtrl_", this._tab.Name, _panel.Name, pulldownButton.Name)) as Autodesk.Windows.RibbonSplitButton;

                    ribbonSplitButton.IsSplit = true;

                    ribbonSplitButton.IsSynchronizedWithCurrentItem = true;

                    continue;
                }

				button = data.Buttons.ElementAt(i);
                		
				// Plain push buttons fall through both checks, because AddStackedItems already
				// created them in full.
				if (button.Key is ComboButtonData)
				{
					button = data.Buttons.ElementAt(i);

					var buttonData = button.Key as ComboButtonData;

					var comboBox = items[i] as ComboBox;

					// Attaches the handlers gathered on the ComboBoxItem; the no-op defaults cover
					// the case where none were registered.
					comboBox.CurrentChanged += buttonData.CurrentChanged;
					comboBox.DropDownOpened += buttonData.DropDownOpened;
					comboBox.DropDownClosed += buttonData.DropDownClosed;

					foreach (var buttonMemberData in members)
						comboBox.AddItem(buttonMemberData.GetData() as ComboBoxMemberData);

					continue;
				}
			}

			return this;
		}

		public PanelRibbon CreateSplitButton(Action<PushButtonsList> action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));

			var data = new PushButtonsList(this);

			action(data);

			if (data.Buttons.Count == 0) throw new InvalidOperationException("You must create 1 or more button in the SplitButton");

			// Fresh GUIDs give the split button a distinct name and text on each call.
			var splitButton = _panel.AddItem(new SplitButtonData(Guid.NewGuid().ToString(), Guid.NewGuid().ToString())) as SplitButton;

			foreach (var buttonData in data.Buttons) splitButton!.AddPushButton(buttonData.GetData() as Autodesk.Revit.UI.PushButtonData);

			return this;
		}

		public PanelRibbon CreatePulldownButton(string title, Action<PushButtonsList> action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));
			
			var data = new PushButtonsList(this);

			action(data);

			if (data.Buttons.Count == 0) throw new InvalidOperationException("You must create 1 or more button in the PulldownButton");

			var pulldownButton = _panel.AddItem(new PulldownButtonData(Guid.NewGuid().ToString(), title)) as PulldownButton;

			// The pulldown takes its icons from the first collected member only.
			var appliedImage = false;

			foreach (var buttonData in data.Buttons)
			{
				var pushButtonData = buttonData.GetData() as Autodesk.Revit.UI.PushButtonData;

				pulldownButton!.AddPushButton(pushButtonData);

				if (!appliedImage)
				{
					var button = buttonData as PushButtonData;
					pulldownButton.Image = button.Image;
					pulldownButton.LargeImage = button.LargeImage;

					appliedImage = true;
				}
			}

			return this;
		}

		public PanelRibbon CreatePulldownButton(string title, System.Drawing.Bitmap image, Action<PushButtonsList> action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));

			var data = new PushButtonsList(this);

			action(data);

			if (data.Buttons.Count == 0) throw new InvalidOperationException("You must create 1 or more button in the PulldownButton");

			var pulldownButton = _panel.AddItem(new PulldownButtonData(Guid.NewGuid().ToString(), title)) as PulldownButton;

			foreach (var buttonData in data.Buttons)
			{
				var pushButtonData = buttonData.GetData() as Autodesk.Revit.UI.PushButtonData;

				pulldownButton!.AddPushButton(pushButtonData);
			}

			// One bitmap supplies both icons: a 16x16 small image and an unscaled large image.
			pulldownButton.Image = BitmapSourceConverter.ConvertFromImage(image, 16);
			pulldownButton.LargeImage = BitmapSourceConverter.ConvertFromImage(image);

			return this;
		}

		/// <summary>
		/// Unlike the list builders, a null action still adds a default-configured button here; a
		/// callback can hide the button by clearing IsVisible.
		/// </summary>
		protected override PanelRibbon CreateButton(string name, string text, Type externalCommandType, Action<PushButtonData> action)
		{
			var data = new PushButtonData(name, text, externalCommandType);

			if (action != null) action(data);

			var buttonData = data.GetData();

			if (data.IsVisible) _panel.AddItem(buttonData);

			return this;
		}

		public PanelRibbon CreateSeparator()
		{
			_panel.AddSeparator();

			return this;
		}

		/// <summary>
		/// Items added after this call go into the panel's slide-out area.
		/// </summary>
		public PanelRibbon AddSlideOut()
		{
			_panel.AddSlideOut();

			return this;
		}
	}
}
