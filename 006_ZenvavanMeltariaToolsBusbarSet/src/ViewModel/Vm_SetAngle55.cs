/*
 * Offers the angle-type busbar sections of the 55 series as a list of selectable items. The
 * constructor fixes NameTransaction and SetType. Init fills Items with seven entries, each pairing
 * a converted resource image with a BusbarType and a caption. Line checking comes from
 * Vm_SetBase55, which this class does not override.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetAngle55 : Vm_SetBase55
    {
        public Vm_SetAngle55()
        {
            // Both values are assigned in the constructor, so they are already in place before any
            // call to Init or any read by a binding.
            NameTransaction = "Добавить угловую секцию";
            SetType = SetType.Angle55;

        }

        protected internal override void Init()
        {
            // Init builds a new list on every call, and Set in Vm_SetBase raises a change
            // notification because the list reference is new. Captions contain \n line breaks. In
            // the two combined entries, a hyphen before \n splits one word across two lines.
            Items = new List<Item>
            {
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_h),
                    BusbarType = BusbarType.AngleSection55Std,
                    Name = "Угол\nстандартный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_h_d),
                    BusbarType = BusbarType.AngleSection55Swivel,
                    Name = "Угол\nповоротный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_t_h),
                    BusbarType = BusbarType.TeeSection55,
                    Name = "Тройник стандартный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_z_h),
                    BusbarType = BusbarType.AngleDoubleSection68,
                    Name = "Угол двойной"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_kombi_l),
                    BusbarType = BusbarType.AngleCombinedLSection55,
                    Name = "Угол N1 комби-\nнированный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_kombi_r),
                    BusbarType = BusbarType.AngleCombinedPSection55,
                    Name = "Угол N2 комби-\nнированный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.a_x_h),
                    BusbarType = BusbarType.CrossSection55,
                    Name = "Крестовина"
                },

            };
        }
    }
}
