/*
 * Offers four flange entries for the 55 series: straight, horizontal and vertical flange inputs,
 * and a flange cover. The constructor sets NameTransaction and SetType.Flange55, and Init builds
 * the item list. Line checking is inherited unchanged from Vm_SetBase55.
 */
using System.Collections.Generic;
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetFlange55 : Vm_SetBase55
    {

        public Vm_SetFlange55()
        {
            // SetType.Flange55 is the only value here that Vm_SetFlange68 does not share.
            NameTransaction = "Добавить фланцевый ввод";
            SetType = SetType.Flange55;

        }




        protected internal override void Init()
        {
            // Init builds a new list on each call. Repeated calls therefore replace Items with an
            // equal but distinct list, which still raises a change notification.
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
