/*
 * Offers eight special sections for the 55 series: rating reduction, thermal compensation, neutral
 * and phase transitions, an IP55-to-IP68 adapter, an adjustable section, a sectioning block and a
 * cable input. The constructor sets NameTransaction and SetType.Spec55, and Init builds the list.
 * Line checking comes from Vm_SetBase55.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetSpecial55 : Vm_SetBase55
    {
        public Vm_SetSpecial55()
        {
            NameTransaction = "Добавить специальную секцию";
            // Spec55 shares its transaction name with Spec68, so SetType is the value that
            // separates them.
            SetType = SetType.Spec55;

        }




        protected internal override void Init()
        {
            // Vm_SetSpecial68 offers five of these eight. The adjustable section, sectioning block
            // and cable input appear only here. The IP55-to-IP68 adapter sits fifth here but first
            // in the 68 list.
            Items = new List<Item>
            {
                new Item()
                {
                    // Captions such as the reduction and adapter entries use a hyphen before \n to
                    // split one word over two lines. The other captions break between words.
                    Image =  Service.Util.ConvertFromImage(Resources.reducer),
                    BusbarType = BusbarType.DownSection,
                    Name = "Секция пониже-\nния номинала"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.compensation),
                    BusbarType = BusbarType.TemperatureFilmSection,
                    Name = "Секция термо-\nкомпенсации"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.transNeutral),
                    BusbarType = BusbarType.TransitionNeutronSection,
                    Name = "Секция переход\nнейтрали"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.transPhase),
                    BusbarType = BusbarType.TransitionPhaseSection,
                    Name = "Секция переход\nфаз"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.IP55toIP68),
                    BusbarType = BusbarType.AdaptiveSectionIP56_68,
                    Name = "Секция переход-\nная IP55 на IP68"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.transRegular),
                    BusbarType = BusbarType.TransitionSectionAdjustable,
                    Name = "Секция\nрегулируемая"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.blockSekcionirovaniya),
                    BusbarType = BusbarType.BlockSectioning55,
                    Name = "Блок секцио-\nнирования"
                },
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.kabVvod),
                    BusbarType = BusbarType.CableInput55,
                    Name = "Кабельный\nввод"
                }

            };
        }
    }
}
