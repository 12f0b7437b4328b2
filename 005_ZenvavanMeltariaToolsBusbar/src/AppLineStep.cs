using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Cmd;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using static Zenvavan.CachedDocs;

namespace Zenvavan.Meltaria.Tools.Busbar
{
    /// <summary>
    /// A step over a whole line: the user picks one piece of the line, and the step runs in one
    /// transaction, which is rolled back when the step fails.
    /// </summary>
    public abstract class AppLineStep : AppBase
    {
        private readonly string name;

        protected AppLineStep(string name)
        {
            this.name = name;
        }

        protected abstract void Run(IOperator pool, Documents docs, FamilyInstance piece);

        public override void Execute()
        {
            RunExt(docs =>
            {
                using (var pool = new Operator())
                {
                    pool.RunOperation(new SelectFittingElement(docs, $"Выберите элемент линии шинопровода Meltaria, что бы {name.ToLower()}"), out Element element);
                    if (!(element is FamilyInstance piece))
                        return;

                    using (var t = new Transaction(docs.Doc, name))
                    {
                        t.Start();
                        Run(pool, docs, piece);
                        if (pool.GetState() == State.Run)
                            t.Commit();
                        else
                            t.RollBack();
                    }
                }
            });
        }
    }
}
