/*
 * Stores the open family in the database. StoreFamily finds or creates the element row for the
 * family, writes that row's Guid into the family, and saves a copy into a Copy folder beside the
 * file. It then zips that copy into a byte parameter and records the busbar type. The order
 * matters: the element must exist before SetGuid needs its Guid, and the copy must be saved before
 * CreateZip reads it. SetGuid's transaction also covers GetSaveAsOptions, which deletes the {3D}
 * view and resets default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Repository;
using Zenvavan.Meltaria.Base.Repository.EF;

namespace Zenvavan.Meltaria.Base.Backend {
    internal class OpenedFamily {
        /// <summary>
        /// Static, but made afresh on each run, so changes a failed run left pending are dropped.
        /// </summary>
        private static IRepository repo;
        
        public void AddFamily() {
            // Passes StoreFamily to CachedDocs.RunExt, which supplies the Documents holder whose
            // Doc and Uidoc the rest of the class uses.
            CachedDocs.RunExt(StoreFamily);
        }
        
        /// <summary>
        /// Stamps the ID only when the family has the ID parameter; the copy is saved either way,
        /// since the later zip read expects it at the path.
        /// </summary>
        private void SetGuid(CachedDocs.Documents Docs, string guid, string path) {
            FamilyParameter param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.ME_GuidType.Guid);
            // The original path is kept because after SaveAs to the copy, the document is tied to
            // the copy file. The second SaveAs puts it back on the original file.
            var fp = Docs.Doc.PathName;
            SaveAsOptions opt = null;

            // Switches to the first plan view if a 3D view is active, so the 3D view deleted later
            // in GetSaveAsOptions is not the active one. If the family has no plan view, fs is
            // null.
            if (Docs.Doc.ActiveView is View3D) {
                View fs = new FilteredElementCollector(Docs.Doc)
                    .OfClass(typeof(View))
                    .Cast<View>()
                    .FirstOrDefault(e => e is ViewPlan);
                Docs.Uidoc.ActiveView = fs;
            }
            
            // GetSaveAsOptions runs inside this transaction because it deletes a view and sets
            // family parameters, and both change the document.
            using (Transaction t = new Transaction(Docs.Doc, "tx")) {
                t.Start();
                if (param != null) {
                    // The Guid is written as a quoted string formula, so a guid abc becomes the
                    // formula "abc" and gives every type the same value.
                    Docs.Doc.FamilyManager.SetFormula(param, $"\"{guid}\"");
                }
                opt = GetSaveAsOptions(Docs, path);
                t.Commit();
            }
            
            // Both saves use the same options, so the copy and the original get the same preview
            // view and compaction. OverwriteExistingFile lets each save replace an existing file.
            Docs.Doc.SaveAs(path, opt);
            Docs.Doc.SaveAs(fp, opt);
        }

        private SaveAsOptions GetSaveAsOptions(CachedDocs.Documents Docs, string path) {
            // Builds the save options and, along the way, deletes the {3D} view, sets the
            // always-vertical flag and calls SetDefaultValue. It must therefore run inside an open
            // transaction.
            SaveAsOptions opt = new SaveAsOptions();
            opt.OverwriteExistingFile = true;
            IEnumerable<View> views = new FilteredElementCollector(Docs.Doc)
                .OfClass(typeof(View))
                .Cast<View>();
            // The view to delete is found by an exact name match on {3D}.
            View td = views.FirstOrDefault(e => e.Name == "{3D}");
            
            if (Docs.Doc.ActiveView is View3D) {
                View fs = views.FirstOrDefault(e => e is ViewPlan);
                Docs.Uidoc.ActiveView = fs;
            }

            if (td != null) {
                Docs.Doc.Delete(td.Id);
            }
            
            // Only the first 3D view named "Вид 1" is used. It becomes the preview view and turns
            // on compact saving, and the vertical flag and default values are set only when such a
            // view exists. Without it, opt keeps only the overwrite setting.
            foreach (View v in views) {
                if (v.ViewType == ViewType.ThreeD && v.Name == "Вид 1") {
                    opt.PreviewViewId = v.Id;
                    opt.Compact = true;
                    
                    Autodesk.Revit.DB.Parameter paramC = Docs.Doc.OwnerFamily.get_Parameter(BuiltInParameter.FAMILY_ALWAYS_VERTICAL);
                    // Always vertical is cleared, then set back to 1 only when the busbar type
                    // is 101.
                    paramC.Set(0);
                    FamilyParameter param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.BusbarType.Guid);
                    
                    // Besides the value 101, the parameter must also accept a formula; if either
                    // check fails, always vertical stays 0.
                    if (param != null && param.CanAssignFormula && Docs.Doc.FamilyManager.CurrentType.AsInteger(param) == 101) {
                        paramC.Set(1);
                    }
                    
                    SetDefaultValue(Docs);
                    
                    break;
                }
            }

            return opt;
        }


        /// <summary>
        /// Resets family parameters to fixed defaults, each only if the family has it. Numeric
        /// flags are set to 0, the IP type is set to 55 and made an instance parameter, and the
        /// timestamp gets the current time. LineName is made an instance parameter, and the ID and
        /// busbar type are made type parameters.
        /// </summary>
        private void SetDefaultValue(CachedDocs.Documents Docs) {
            
            // Amperage
            FamilyParameter param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.Amperage.Guid);
            if (param != null) {
                // 0d selects the double overload of Set, while the later plain 0 values select the
                // int overload. The value's type has to fit the parameter's storage type.
                Docs.Doc.FamilyManager.Set(param, 0d);
            }
            
            // Timestamp
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.Timestamp.Guid);
            if (param != null) {
                // Local time in 24-hour form, so five past two in the afternoon gives the time
                // part 14:05:00. It is stored as a quoted formula, like the ID.
                Docs.Doc.FamilyManager.SetFormula(param, $"\"{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}\"");
            }
            
            // Amperage 2
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.Amperage2.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0d);
            }
            
            // IP type
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.IpType.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 55); // IP55 by default
                Docs.Doc.FamilyManager.MakeInstance(param);
            }
            
            // CastBusbar
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.CastBusbar.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            
            // Copper
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.Copper.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            
            // IsSpecial
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.IsSpecial.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            
            // Neutral
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.Neutral.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            
            // DockingM_1 && DockingM_2 && DockingM_3 && DockingM_4
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.DockingMonoblock_1.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.DockingMonoblock_2.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.DockingMonoblock_3.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.DockingMonoblock_4.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.Set(param, 0);
            }
            
            // LineName
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.LineName.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.MakeInstance(param);
            }
            
            // These two are forced to type parameters, unlike the IP type and LineName above.
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.ME_GuidType.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.MakeType(param);
            }
            
            param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.BusbarType.Guid);
            if (param != null) {
                Docs.Doc.FamilyManager.MakeType(param);
            }
        }

        /// <summary>
        /// Reads the whole saved copy into memory and returns a zip archive that holds it as one
        /// entry named after the file.
        /// </summary>
        private byte[] CreateZip(string path) {
            byte[] data = File.ReadAllBytes(path);
            using (MemoryStream ms = new MemoryStream()) {
                // leaveOpen true keeps ms usable after the archive is disposed. The archive must
                // be disposed before ToArray so its central directory is written into ms.
                using (ZipArchive z = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
                    using (Stream s = z.CreateEntry(path.Split('\\').Last(), CompressionLevel.Optimal).Open()) {
                        using (MemoryStream msI = new MemoryStream(data)) {
                            msI.CopyTo(s);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Records the current type's busbar type as an integer parameter of the element, under the
        /// BusbarType definition.
        /// </summary>
        private void SetParameters(IRepository repo, Data.Element el, DataObject obj, CachedDocs.Documents Docs) {
            FamilyParameter param = Docs.Doc.FamilyManager.get_Parameter(Zenvavan.Meltaria.Tools.Model.M_ParameterSet.BusbarType.Guid);
            // The type's value, so a plain value or a non-literal formula is read as well; a
            // parameter holding no integer is skipped like a missing one.
            if (param != null && Docs.Doc.FamilyManager.CurrentType.AsInteger(param) is int type) {
                var def = obj.SetUserDefinition(repo, Data.Model.DefinitionType.BusbarType);
                obj.SetParameter(repo, el, def, type);
            }
        }

        private void StoreFamily(CachedDocs.Documents Docs) {
            // Works only when the document has a FamilyManager; otherwise the call does nothing.
            if (Docs.Doc.FamilyManager != null) {
                // The Copy folder sits next to the family file, so ...\Lib\Busbar.rfa gives
                // ...\Lib\Copy.
                string copyPath = Path.Combine(new FileInfo(Docs.Doc.PathName).Directory.FullName, "Copy");
                DirectoryInfo copyDir = null;
                if (!Directory.Exists(copyPath)) {
                    copyDir = Directory.CreateDirectory(copyPath);
                } else {
                    copyDir = new DirectoryInfo(copyPath);
                }

                repo?.Dispose();
                // Every repository call below goes through this new instance, so the final
                // SaveChanges commits only this run's work.
                repo = new EFRepository();

                // The description comes from the formula with its quotes removed, so the formula
                // "Main line" gives Main line; a null formula gives null.
                string description = Docs.Doc.FamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION).Formula?.Replace("\"", "");
                DataObject obj = new DataObject();
                Data.Element el = obj.GetExcistRfaElement(repo, Docs.Doc);
                // An existing row keeps its Guid and gets the new description. All of its old
                // parameters are removed so this run's parameters replace them. A new row is
                // created otherwise.
                if (el != null) {
                    el.Description = description;
                    repo.Elements.Update(el);
                    repo.Parameters.Remove(el.HostedParameters.Select(e => e.Id).ToArray());
                } else {
                    el = obj.CreateRfaElement(repo, Docs.Doc, description);
                }

                // The copy is named by the document's Title, inside the Copy folder.
                string path = Path.Combine(copyDir.FullName, Docs.Doc.Title);
                SetGuid(Docs, el.Guid, path);

                // The zip is built only after SetGuid has saved the copy at path, since CreateZip
                // reads that file.
                var def = obj.SetUserDefinition(repo, Data.Model.DefinitionType.BYTE);
                obj.SetParameter(repo, el, def, CreateZip(path));
                SetParameters(repo, el, obj, Docs);
                // One SaveChanges commits the element, the removals, the definitions and the
                // parameters together.
                repo.SaveChanges();
            }
        }
    }
}
