/*
 * Offers two tap-off box types for the 55 series, together with the amperage choices that go with
 * them. One list serves the plug-in box and one serves the between-section box, each with a
 * preselected value.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetBox55 : Vm_SetBase55
    {
        public Vm_SetBox55()
        {
            NameTransaction = "Добавить отводный блок";
            SetType = SetType.Box55;
        }

        protected internal override void Init()
        {
            Items = new List<Item>
            {
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.boxIn),
                    BusbarType = BusbarType.BoxBusbar55In,
                    Name = "Отводный блок\nвтычного типа\n250А, 630А"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.boxOn),
                    BusbarType = BusbarType.BoxBusbar55On,
                    Name = "Отводный блок\nмежсекционный\n800А-1600А"
                }

            };
            // The lists are assigned before the selections so that FirstOrDefault reads the new
            // values. SelAmpIn becomes 250 and SelAmpOn becomes 800.
            AmperageIns = new List<double>()
            {
                250,630
            };
            // An empty list would leave the selection at 0, the default for double.
            SelAmpIn = AmperageIns.FirstOrDefault();
            AmperageOns = new List<double>()
            {
                800,1000,
                1250,1600
            };
            SelAmpOn = AmperageOns.FirstOrDefault();

        }
    }
}
