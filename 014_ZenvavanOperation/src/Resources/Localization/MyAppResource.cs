namespace Zenvavan.Operation.Resources.Localization
{
    /// <summary>
    /// Captions of the operator's message boxes.
    /// </summary>
    internal static class MyAppResource
    {
        internal static string attention => "Внимание!";

        internal static string warning => "Предупреждение";

        internal static string error => "Ошибка";
    }
}
