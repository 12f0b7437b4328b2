/*
 * Checks a selected element before a Meltaria busbar operation and returns Failed, with a Russian
 * message for the user, at the first condition that is not met. The element needs a non-blank line
 * name, and the document must hold stored line data. A family instance must also have a busbar
 * type whose value does not mark a branch box. Elements that are not family instances skip the
 * type checks.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class CheckIsValidSelectionBusbur : IOperation
    {
        private readonly Documents docs;
        private readonly Element element;

        public CheckIsValidSelectionBusbur(Documents docs, Element element)
        {
            this.docs = docs;
            this.element = element;
        }
        /// <summary>
        /// Passes only for a Meltaria part with a non-empty line name in a document holding stored
        /// line data.
        /// </summary>
        public Status Set()
        {
            var pLineName = element.get_Parameter(M_ParameterSet.LineName.Guid);
            if (pLineName == null) return Status.Failed("Выделенный элемент не является шинопроводом \"Meltaria\". Используйте приложение \"Meltaria\", что бы построить трассу шинопровода.");
            // A name made only of spaces or tabs fails the same way as an empty one.
            if (pLineName != null && string.IsNullOrWhiteSpace(pLineName.AsString())) return Status.Failed($"Параметр \"{pLineName.Definition.Name}\" не должен быть пустым или состоять из пробелов.");
            
            // The document must hold the list of BusbarLine data under its fixed key.
            var blData = docs.Doc.GetData<List<BusbarLine>>(BusbarLine.Guid);
            // Only a null read fails, so an empty stored list still passes.
            if (blData == null) return Status.Failed("В проекте не найдена информация о шинопроводе \"Meltaria\". Используйте приложение \"Meltaria\", что бы построить трассу шинопровода.");
            if (element is FamilyInstance fi)
            {
                // The busbar type is read from the family symbol, so all instances of one type
                // share it.
                var pBusbarType = fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid);
                if (pBusbarType != null)
                {
                    // Types whose value modulo 600 is below 100 are rejected: 650 gives 50 and
                    // fails, 720 gives 120 and passes, and 1200 gives 0 and fails.
                    if (fi.Symbol.get_Parameter(M_ParameterSet.BusbarType.Guid)?.AsInteger() % 600 < 100)
                        return Status.Failed($"Выделенный элемент имеет тип \"Коробка ответвительная\". Операция не может быть продолжена с данным типом элемента. Выберите элемент шинопровода другого типа.");
                }
                if (pBusbarType == null) return Status.Failed("Выделенный элемент не является шинопроводом \"Meltaria\". Используйте приложение \"Meltaria\", что бы построить трассу шинопровода.");
            }
            
            return Status.Run();
        }
    }
}
