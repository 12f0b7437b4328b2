/*
 * Queries the repository's Elements table for elements holding a BusbarType-definition parameter
 * whose integer equals the enum's code, loading HostedParameters in the same call; no match turns
 * into a failed status naming that code.
 */
using System.Linq;
using Zenvavan.Meltaria.Base.Data.Model;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Tools.Model;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    /// <summary>
    /// Returns the catalogue element whose busbar type parameter holds the given kind, with its
    /// parameters (the zipped family among them).
    /// </summary>
    public class GetBaseBusbar : IOperation<Base.Data.Element>
    {
        private readonly IRepository repo;
        private readonly BusbarType type;

        public GetBaseBusbar(IRepository repo, BusbarType type)
        {
            this.repo = repo;
            this.type = type;
        }

        public Status Set(out Base.Data.Element param)
        {
            // The enum's numeric value is compared against AsInteger, so the catalogue must store
            // the same codes as BusbarType.
            var code = (int)type;
            // When several elements share the code, FirstOrDefault keeps whichever Select lists
            // first.
            param = repo.Elements.Select(e => e.HostedParameters.Any(p =>
                    p.Definition.DefinitionType == DefinitionType.BusbarType && p.AsInteger == code),
                e => e.HostedParameters).FirstOrDefault();
            if (param == null) return Status.Failed($"В каталоге не найдено семейство шинопровода типа {code}.");
            return Status.Run();
        }
    }
}
