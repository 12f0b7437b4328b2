using System.IO;
using System.IO.Compression;
using System.Linq;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Unpacks the family stored zipped in the catalogue element to name.rfa in the cache folder
    /// and returns its path; loaded from there, the family keeps the catalogued name.
    /// </summary>
    public class CreateRfaBusbar : IOperation<string>
    {
        private readonly Base.Data.Element element;
        private readonly string cacheFolder;

        public CreateRfaBusbar(Base.Data.Element element, string cacheFolder)
        {
            this.element = element;
            this.cacheFolder = cacheFolder;
        }

        public Status Set(out string param)
        {
            param = null;
            var blob = element.HostedParameters?
                .FirstOrDefault(p => p.StorageType == Base.Data.Model.StorageType.Byte)?.AsByte;
            if (blob == null) return Status.Failed($"В каталоге нет файла семейства \"{element.Name}\".");

            param = Path.Combine(cacheFolder, element.Name + ".rfa");
            using (var zip = new ZipArchive(new MemoryStream(blob), ZipArchiveMode.Read))
            using (var entry = zip.Entries.First().Open())
            using (var file = File.Create(param))
            {
                entry.CopyTo(file);
            }

            return Status.Run();
        }
    }
}
