using System.IO;
using System.Text.RegularExpressions;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Deletes the element's generated family from the cache folder, with the backups Revit saves
    /// beside it (name.0001.rfa); other files stay.
    /// </summary>
    public class DeleteCacheFiles : IOperation
    {
        private readonly string cacheFolder;
        private readonly Base.Data.Element element;

        public DeleteCacheFiles(string cacheFolder, Base.Data.Element element)
        {
            this.cacheFolder = cacheFolder;
            this.element = element;
        }

        public Status Set()
        {
            var pattern = new Regex("^" + Regex.Escape(element.Name) + @"(\.\d{4})?\.rfa$", RegexOptions.IgnoreCase);
            foreach (var file in Directory.GetFiles(cacheFolder, "*.rfa"))
            {
                if (pattern.IsMatch(Path.GetFileName(file))) File.Delete(file);
            }

            return Status.Run();
        }
    }
}
