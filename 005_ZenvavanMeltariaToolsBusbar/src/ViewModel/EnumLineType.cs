namespace Zenvavan.Meltaria.Tools.Busbar.ViewModel
{
    /// <summary>
    /// Создать новую линию или использовать существующую ?
    /// </summary>
    public enum EnumLineType
    {
        /// <summary>
        /// Выбрать новую
        /// </summary>
        NewLine,
        /// <summary>
        /// Выбрать существующую
        /// </summary>
        ExistLine
    }
}
