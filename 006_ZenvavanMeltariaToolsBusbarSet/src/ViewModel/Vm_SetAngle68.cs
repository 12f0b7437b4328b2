/*
 * Offers the angle-type sections of the 68 series. It matches Vm_SetAngle55 entry for entry, with
 * the same seven BusbarType values and images. Because it derives from Vm_SetBase68,
 * IsLineNonCorrect rejects lines whose serial type is Serial55. Only the tee and cross captions
 * differ from the 55 version.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetAngle68 : Vm_SetBase68
    {
        public Vm_SetAngle68()
        {
            NameTransaction = "Добавить угловую секцию";
            // SetType.Angle68 is what separates this set from Angle55, since the two item lists
            // carry the same BusbarType values.
            SetType = SetType.Angle68;

        }




        protected internal override void Init()
        {
            // The tee caption here breaks after its first word, and the last entry carries a
            // longer cross-section caption. The BusbarType values are the same 55-named members
            // used in Vm_SetAngle55.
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
                    Name = "Тройник\nстандартный"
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
                    Image = Util.ConvertFromImage(Resources.a_x_h),
                    BusbarType = BusbarType.CrossSection55,
                    Name = "Секция\nкрестовина"
                }

            };






        }


    }
}
