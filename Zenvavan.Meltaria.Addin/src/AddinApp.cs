using Autodesk.Revit.UI;
using GalaSoft.MvvmLight.Ioc;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.RevitRibbonUtility;

namespace Zenvavan.Meltaria.Addin
{
    /// <summary>
    /// What Revit starts from the .addin manifest. The event and the catalogue come first, so they
    /// are in place even if the ribbon cannot be built; every button runs an AppBase command.
    /// </summary>
    public class AddinApp : IExternalApplication
    {
        /// <summary>
        /// Revit calls this once at load. ExEvent and the IRepository registration are set before
        /// the ribbon exists, so no button can run a command without them.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // Created here, in an API context: CachedDocs.RunExt raises it from every command.
            RevitExternalEvent.ExEvent = ExternalEvent.Create(new RevitExternalEvent());
            // One repository for the session: SimpleIoc keeps the instance its factory creates.
            SimpleIoc.Default.Register<IRepository>(() => new EFRepository());

            // One tab, then panels. Each CreateButton adds a button under the nearest Panel call
            // before it, in call order, and its type argument is the command the button runs. The
            // end-cap button text matches the name AppAddEndCaps passes to its base.
            Ribbon.GetApplication(application)
                .Tab("Meltaria")
                .Panel("Каталог")
                .CreateButton<Base.Backend.App>("Добавить в каталог", b => b.SetToolTip("Сохранить открытое семейство шинопровода в каталог Meltaria"))
                .Panel("Шинопровод")
                .CreateButton<Tools.Busbar.AppBusbarLine>("Новая линия", b => b.SetToolTip("Построить новую линию шинопровода Meltaria или продолжить существующую"))
                .CreateButton<Tools.Busbar.AppEditBusbar>("Изменить линию", b => b.SetToolTip("Изменить параметры линии шинопровода Meltaria по выбранному элементу"))
                .CreateButton<Tools.Busbar.AppAddEndCaps>("Добавить заглушки", b => b.SetToolTip("Закрыть заглушками все свободные концы линии шинопровода Meltaria"))
                .CreateButton<Tools.Busbar.AppDeleteEndCaps>("Удалить заглушки", b => b.SetToolTip("Удалить все заглушки линии шинопровода Meltaria"))
                .CreateButton<Tools.Busbar.AppAddDockingBlocks>("Добавить соединительные блоки", b => b.SetToolTip("Показать соединительные блоки на всех стыках линии шинопровода Meltaria"))
                .CreateButton<Tools.Busbar.AppRemoveDockingBlocks>("Удалить соединительные блоки", b => b.SetToolTip("Скрыть соединительные блоки на всех стыках линии шинопровода Meltaria"))
                .Panel("Соединить")
                .CreateButton<Tools.Connect.App>("Соединить элементы", b => b.SetToolTip("Соединить две выбранные секции шинопровода Meltaria"))
                .Panel("Продолжить")
                .CreateButton<Tools.ContinueBusbar.AppContinueAs3DLine>("Продолжить по линии", b => b.SetToolTip("Продолжить шинопровод Meltaria кабельным лотком от свободного конца выбранного элемента до точки на направляющей"))
                .CreateButton<Tools.ContinueBusbar.AppContinueAsCableTray>("Продолжить трассу", b => b.SetToolTip("Продолжить трассу шинопровода Meltaria кабельными лотками с её параметрами"))
                .Panel("Разделить")
                .CreateButton<Tools.DivideBusbar.SegmentApp>("Разделить сегмент", b => b.SetToolTip("Заменить выбранный кабельный лоток трассы Meltaria прямыми секциями шинопровода"))
                .CreateButton<Tools.DivideBusbar.AllTrackApp>("Разделить шинопровод", b => b.SetToolTip("Заменить все кабельные лотки трассы Meltaria прямыми секциями шинопровода"))
                .Panel("Объединить")
                .CreateButton<Tools.JoinBusbar.AppJoin>("Объединить секции", b => b.SetToolTip("Заменить прямые секции шинопровода Meltaria между двумя соединениями одним кабельным лотком"))
                .Panel("Порядок фаз")
                .CreateButton<Tools.PhaseOrder.AppOrderElement>("Порядок фазы элементов", b => b.SetToolTip("Сменить порядок нейтрали каждого выделенного элемента шинопровода Meltaria"))
                .CreateButton<Tools.PhaseOrder.AppOrderPhasesByTZ>("Порядок фазы шинопровода", b => b.SetToolTip("Сменить порядок нейтрали элемента шинопровода Meltaria и повернуть по нему трассу"))
                .Panel("Повернуть")
                .CreateButton<Tools.Rotate.AppRotateAll>("Повернуть шинопровод", b => b.SetToolTip("Повернуть выбранный элемент шинопровода Meltaria и выровнять по нему трассу"))
                .CreateButton<Tools.Rotate.AppRotateAllAsSelected>("Выровнять по элементу", b => b.SetToolTip("Выровнять трассу шинопровода Meltaria по выбранному элементу, не поворачивая его"))
                .CreateButton<Tools.Rotate.AppRotateElement>("Повернуть элементы", b => b.SetToolTip("Повернуть каждый выделенный элемент шинопровода Meltaria"))
                .CreateButton<Tools.Rotate.AppRotateElementAxisX_90>("Повернуть на 90", b => b.SetToolTip("Повернуть элемент шинопровода Meltaria вокруг оси на 90°"))
                .CreateButton<Tools.Rotate.AppRotateElementAxisX_180>("Повернуть на 180", b => b.SetToolTip("Повернуть элемент шинопровода Meltaria вокруг оси на 180°"))
                .CreateButton<Tools.Rotate.AppRotateSegment>("Повернуть сегмент", b => b.SetToolTip("Повернуть прямой сегмент шинопровода Meltaria"))
                .Panel("Секции")
                .CreateButton<Tools.BusbarSet.AppSetAngle55>("Угловые секции IP55", b => b.SetToolTip("Добавить угловую секцию шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetPlugIn55>("Секции с отводами IP55", b => b.SetToolTip("Добавить прямую секцию с отводными блоками шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetBox55>("Отводные блоки IP55", b => b.SetToolTip("Добавить отводный блок шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetFlange55>("Фланцевые вводы IP55", b => b.SetToolTip("Добавить фланцевый ввод шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetSpecial55>("Специальные секции IP55", b => b.SetToolTip("Добавить специальную секцию шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetTransformerInput55>("Трансформаторные вводы IP55", b => b.SetToolTip("Добавить ввод трансформаторный шинопровода Meltaria IP55"))
                .CreateButton<Tools.BusbarSet.AppSetAngle68>("Угловые секции IP68", b => b.SetToolTip("Добавить угловую секцию литого шинопровода Meltaria IP68"))
                .CreateButton<Tools.BusbarSet.AppSetFlange68>("Фланцевые вводы IP68", b => b.SetToolTip("Добавить фланцевый ввод литого шинопровода Meltaria IP68"))
                .CreateButton<Tools.BusbarSet.AppSetSpecial68>("Специальные секции IP68", b => b.SetToolTip("Добавить специальную секцию литого шинопровода Meltaria IP68"))
                .CreateButton<Tools.BusbarSet.AppSetTransformerInput68>("Трансформаторные вводы IP68", b => b.SetToolTip("Добавить ввод трансформаторный литого шинопровода Meltaria IP68"))
                .CreateButton<Tools.BusbarSet.AppDockingBlockSpec>("Соединительный блок", b => b.SetToolTip("Добавить специальный соединительный блок шинопровода Meltaria"));

            return Result.Succeeded;
        }

        /// <summary>
        /// Nothing is released here. The external event and the SimpleIoc registration stay as they
        /// are for the rest of the process.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
