/*
 * Offers three transformer entries for the 55 set, two inputs and a cover, each with its own image
 * and BusbarType. It also sets its own transaction caption and the Trans55 set type.
 */
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Service;
using System.Collections.Generic;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetTransformerInput55 : Vm_SetBase55
    {
        /// <summary>
        /// Runs after Vm_SetBase55's constructor, which has already called Init and set the default
        /// caption, so these values replace the defaults. With SetType Trans55, SetInfoToFitting
        /// takes amperage from the busbar line rather than from SelAmpIn or SelAmpOn.
        /// </summary>
        public Vm_SetTransformerInput55() : base()
        {
            NameTransaction = "Добавить ввод трансформаторный";
            SetType = SetType.Trans55;
        }

        protected internal override void Init()
        {
            // The \n in each Name splits the caption over two lines, breaking the word at its
            // hyphen.
            Items =
                new List<Item>
                {
                        new Item
                        {
                            Image = Util.ConvertFromImage(Resources.inputT1),
                            BusbarType = BusbarType.BP160,
                            Name = "Ввод транс-\nформаторный T1"
                        },
                    new Item
                    {
                        Image = Util.ConvertFromImage(Resources.inputT2),
                        BusbarType = BusbarType.BP161,
                        Name = "Ввод транс-\nформаторный T2"
                    },
                    new Item
                    {
                        Image = Util.ConvertFromImage(Resources.coverTransformer),
                        BusbarType = BusbarType.BP680,
                        Name = "Кожух транс-\nформаторный"
                    },
                };
        }
    }
}
