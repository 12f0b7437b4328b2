using System.IO;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the folder for generated families and the shared parameters file, creating it when
    /// missing.
    /// </summary>
    public class GetApplicationCacheFolder : IOperation<string>
    {
        public Status Set(out string param)
        {
            param = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Zenvavan", "Meltaria")).FullName;
            return Status.Run();
        }
    }
}
