/*
 * Makes sure a shared-parameters text file named ME_SharedParameters.txt exists in the given cache
 * folder, and returns its full path. When the file is missing, the embedded ME_SharedParameters
 * resource text is encoded as UTF-16 through UnicodeEncoding and written to a new file. An
 * existing file is left untouched, even if its content differs from the resource.
 */
using System.IO;
using System.Text;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Meltaria.Tools.Properties;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Script;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class GetSharedParametersFile : IOperation<string>
    {
        private readonly string pathCache;

        public GetSharedParametersFile(string pathCache)
        {
            this.pathCache = pathCache;
        }

        public Status Set(out string param)
        {
            var pathFile = Path.Combine(pathCache,"ME_SharedParameters.txt");


            if (!File.Exists(pathFile))
            {
                var encoding = new UnicodeEncoding();
                var cDocStrExport = encoding.GetBytes(Resources.ME_SharedParameters);
                using (FileStream cDocStreamExport = File.Open(pathFile, FileMode.OpenOrCreate))
                {
                    // Seeking to the end would append after any existing bytes; this branch runs
                    // only when the file did not exist, so the stream starts empty.
                    cDocStreamExport.Seek(0, SeekOrigin.End);
                    cDocStreamExport.Write(cDocStrExport, 0, cDocStrExport.Length);
                }
            }

            param = pathFile;
            return Status.Run();
        }
    }
}
