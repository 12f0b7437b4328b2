/*
 * Offers the same three transformer entries and caption as the 55 variant, but is built on
 * Vm_SetBase68 and sets SetType to Trans68.
 */
using Zenvavan.Meltaria.Tools.BusbarSet.Model;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.BusbarSet.Properties;
using Zenvavan.Service;
using System.Collections.Generic;

namespace Zenvavan.Meltaria.Tools.BusbarSet.ViewModel
{
    public class Vm_SetTransformerInput68 : Vm_SetBase68
    {
        /// <summary>
        /// The base constructor runs first, and these assignments then set the caption and SetType.
        /// </summary>
        public Vm_SetTransformerInput68() : base()
        {
            NameTransaction = "Добавить ввод трансформаторный";
            SetType = SetType.Trans68;
        }

        protected internal override void Init()
        {
            // Same images, types and two-line captions as in Vm_SetTransformerInput55; the \n in
            // each Name breaks the word at its hyphen.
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
