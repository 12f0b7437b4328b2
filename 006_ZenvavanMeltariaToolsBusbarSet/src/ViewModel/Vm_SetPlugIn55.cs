/*
 * Offers straight sections with tap-off points for the 55 series. Init lists eight entries: four
 * one-sided layouts from 1+0 to 4+0, then four two-sided layouts from 1+1 to 4+4. Unlike
 * Vm_SetBox55, it assigns no amperage lists, so AmperageIns and AmperageOns are not filled here.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetPlugIn55 : Vm_SetBase55
    {
        public Vm_SetPlugIn55()
        {
            // The transaction name and SetType.PlugIn55 are fixed here, before any call to Init.
            NameTransaction = "Добавить секцию с отводными блоками";
            SetType = SetType.PlugIn55;
        }

        protected internal override void Init()
        {
            // Each BusbarType suffix mirrors its caption: _2 for 2+0 and _22 for 2+2. Each has a
            // matching resource image, such as plugin2 and plugin2_2.
            Items = new List<Item>
            {
                new Item()
                {
                    // Captions break after the section wording, which puts the layout count on its
                    // own line.
                    Image = Service.Util.ConvertFromImage(Resources.plugin1),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_1,
                    Name = "Прямая секция\nс отводами 1+0"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin2),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_2,
                    Name = "Прямая секция\nс отводами 2+0"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin3),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_3,
                    Name = "Прямая секция\nс отводами 3+0"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin4),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_4,
                    Name = "Прямая секция\nс отводами 4+0"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin1_1),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_11,
                    Name = "Прямая секция\nс отводами 1+1"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin2_2),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_22,
                    Name = "Прямая секция\nс отводами 2+2"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin3_3),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_33,
                    Name = "Прямая секция\nс отводами 3+3"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.plugin4_4),
                    BusbarType = BusbarType.PlugWithBoxBusbar55_44,
                    Name = "Прямая секция\nс отводами 4+4"
                },
            };

        }
    }
}
