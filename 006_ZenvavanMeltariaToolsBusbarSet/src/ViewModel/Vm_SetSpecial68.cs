/*
 * Offers five special sections for the 68 series: the IP55-to-IP68 adapter, rating reduction,
 * thermal compensation, and neutral and phase transitions. It derives from Vm_SetBase68, so
 * IsLineNonCorrect warns and returns true for lines of serial type Serial55.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetSpecial68 : Vm_SetBase68
    {
        public Vm_SetSpecial68()
        {
            NameTransaction = "Добавить специальную секцию";
            // SetType.Spec68 is set before any call to Init. The transaction name matches
            // Vm_SetSpecial55.
            SetType = SetType.Spec68;

        }

        protected internal override void Init()
        {
            // The adapter entry comes first. The four entries after it follow the same order as in
            // Vm_SetSpecial55, with the same captions and BusbarType values.
            Items = new List<Item>
            {
                new Item()
                {
                    Image =  Service.Util.ConvertFromImage(Resources.IP55toIP68),
                    BusbarType = BusbarType.AdaptiveSectionIP56_68,
                    Name = "Секция переход-\nная IP55 на IP68"
                },
                new Item()
                {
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
                }

            };
        }
    }
}
