/*
 * Offers the same four flange entries as Vm_SetFlange55, in the same order and with the same
 * BusbarType values and captions, for the 68 series. Deriving from Vm_SetBase68 adds the check
 * that refuses lines whose serial type is Serial55, unless IsIgnoreTypeBusbar is set.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetFlange68 : Vm_SetBase68
    {

        public Vm_SetFlange68()
        {
            NameTransaction = "Добавить фланцевый ввод";
            // SetType.Flange68 is what tells this set apart from Flange55, since the items are
            // identical.
            SetType = SetType.Flange68;

        }




        protected internal override void Init()
        {
            // The BusbarType values keep their 55-named members. The list is rebuilt, as a new
            // reference, on each call to Init.
            Items = new List<Item>
            {
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.flange),
                    BusbarType = BusbarType.StartSection55Flange,
                    Name = "Фланцевый ввод\nпрямой"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.flange_h),
                    BusbarType = BusbarType.StartSection55FlangeH,
                    Name = "Фланцевый ввод\nгоризонтальный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.flange_v),
                    BusbarType = BusbarType.StartSection55FlangeV,
                    Name = "Фланцевый ввод\nвертикальный"
                },
                new Item()
                {
                    Image = Service.Util.ConvertFromImage(Resources.coverFlange),
                    BusbarType = BusbarType.CoverFlange55,
                    Name = "Кожух\nфланцевый",
                },

            };






        }


    }
}
