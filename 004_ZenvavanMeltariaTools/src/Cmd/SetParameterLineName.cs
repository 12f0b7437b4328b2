/*
 * Binds the shared parameter identified by guidName as a project parameter for cable trays and
 * cable tray fittings, unless it is already usable on cable trays. Set reads the parameter's name,
 * group id and visible and editable flags from the embedded shared-parameters text, then looks up
 * the group name. It then checks the document's parameter bindings. Only when the parameter is
 * missing there, or is not filterable on cable trays, does it call ProjectParameter with the file
 * at path to bind it under Identity Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Tools.Properties;
using Zenvavan.Operation;
using Zenvavan.Operation.Utility;
using Zenvavan.Service;

namespace Zenvavan.Meltaria.Tools.Cmd
{
    public class SetParameterLineName : IOperation
    {
        private readonly CachedDocs.Documents docs;
        private readonly string path;
        private readonly Guid guidName;

        public SetParameterLineName(CachedDocs.Documents docs, string path, Guid guidName)
        {
            this.docs = docs;
            this.path = path;
            this.guidName = guidName;
        }

        public Status Set()
        {
            var paramname = string.Empty;
            var groupName = string.Empty;
            var groupId = string.Empty;

            bool vis = false, edit = false;
            // Each line of the resource is split into tab-separated fields. In a PARAM row, field
            // 1 is the GUID, 2 the name, 5 the group id, 6 the visible flag and 8 the editable
            // flag. A GROUP row holds its id in field 1 and its name in field 2.
            var stringSharedParameters = Resources.ME_SharedParameters.Split('\n');
            for (var i = 0; stringSharedParameters.Length > i; i++)
            {
                var data = stringSharedParameters[i].Split('\t');
                // Short rows such as headers are skipped. The loop has no break, so a later row
                // with the same GUID overrides an earlier one.
                if(data.Length<=7) continue;
                // Guid.ToString gives lowercase hyphenated digits, so a row matches only if the
                // file writes the GUID in exactly that form.
                if(data[1] != guidName.ToString()) continue;
                paramname = data[2];
                groupId = data[5];
                // Any text other than 0 counts as true, so 1 means visible or editable.
                vis = (!(data[6] == "0"));
                edit = (!(data[8] == "0"));
            }

            for (var i = 0; stringSharedParameters.Length > i; i++)
            {
                // Stops at the first GROUP row whose id matches groupId.
                if(groupName != string.Empty) break;
               var  data = stringSharedParameters[i].Split('\t');
                if (data[0] != "GROUP") continue;
                if (data[1] != groupId) continue;
                groupName = data[2];
            }

            // Without a matching row in the resource, nothing is bound and the step still returns
            // Run.
            if (paramname != string.Empty)
            {
                var sp = GetSharedParameterGuids(docs.Doc).FirstOrDefault(e => e.GuidValue == guidName);
                var paramIsAplic = false;
                if (sp != null)
                {
                    // A parameter already bound in the document counts as present only if it is
                    // filterable for the cable tray category; otherwise the binding step below
                    // runs.
                    paramIsAplic = IsCategoriesApplicableForParameter(docs.Doc, sp.Id);
                }
                if (!paramIsAplic)
                {

                    // Trim removes whitespace from the group name, such as a line end left behind
                    // by splitting on the newline character alone.
                    new ProjectParameter(docs.Doc, path, groupName.Trim())
                        .SetProjectStringParameter(paramname, guidName, edit, vis,
                            BuiltInParameterGroup.PG_IDENTITY_DATA,
                            new[] {BuiltInCategory.OST_CableTrayFitting, BuiltInCategory.OST_CableTray});
                }
            }

            return Status.Run();
        }

        /// <summary>
        /// Returns the SharedParameterElement behind each project parameter binding in the
        /// document. Bindings whose definition does not resolve to a shared parameter element are
        /// skipped.
        /// </summary>
        private IEnumerable<SharedParameterElement> GetSharedParameterGuids(Document doc)
        {
            var elements = new List<SharedParameterElement>();
            DefinitionBindingMapIterator iterator =
                doc.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                InternalDefinition definition = iterator.Key as InternalDefinition;
                var shared = doc.GetElement(definition.Id) as SharedParameterElement;
                if (shared != null)
                {
                    elements.Add(shared);
                }
            }

            return elements;
        }

        /// <summary>
        /// Reports whether the id is among the parameters that can be used in filters for the cable
        /// tray category. Fittings are not checked here.
        /// </summary>
        private bool IsCategoriesApplicableForParameter(Document doc, ElementId userParId)
        {
            var ids = ParameterFilterUtilities.GetFilterableParametersInCommon(doc, new ElementId[]
            {
                new ElementId(BuiltInCategory.OST_CableTray)
            });
            if (ids.Contains(userParId))
            {
                return true;
            }

            return false;
        }
    }
}
