/*
 * Helpers that map an open Revit family document onto repository records. They find or create the
 * Element row named after the family file, find or create one Definition per definition type, and
 * add Parameter rows of several storage types hosted by an element. None of these methods calls
 * SaveChanges; StoreFamily in OpenedFamily calls it once, after all of them have run.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Zenvavan.Meltaria.Base.Data;
using Zenvavan.Meltaria.Base.Data.Model;
using Zenvavan.Meltaria.Base.Repository;

namespace Zenvavan.Meltaria.Base.Backend {
    internal class DataObject {
        public Data.Element Element { get;  protected internal set; }
        
        /// <summary>
        /// Registers a new Rfa element whose Name comes from the document path. GetExcistRfaElement
        /// uses the same name rule, which is how a later run finds this row again.
        /// </summary>
        protected internal Data.Element CreateRfaElement(IRepository repo, Document doc, String description) {
            // The name is the last backslash-separated segment of the path with ".rfa" removed, so
            // ...\Busbar.rfa gives "Busbar". Replace removes every ".rfa" in that segment, not
            // only a trailing one.
            string family = doc.PathName.Split('\\').Last().Replace(".rfa", "");
            var el = new Data.Element() {
                ElementType =  Zenvavan.Meltaria.Base.Data.Model.ElementType.Rfa,
                Name = family,
                Description = description,
            };
            
            repo.Elements.Create(el);
            
            return el;
        }
        
        protected internal Data.Element GetExcistRfaElement(IRepository repo, Document doc) {
            string family = doc.PathName.Split('\\').Last().Replace(".rfa", "");
            // The lookup matches on Name alone, with no folder part. The second selector names
            // HostedParameters, which StoreFamily reads right after this call to remove the
            // element's old parameters.
            var el = repo.Elements.Select(e => e.Name == family,  e => e.HostedParameters)
                .FirstOrDefault();
            if (el != null) {
                return el;
            }
            return null;
        }
        
        /// <summary>
        /// Returns the first Definition of the given type if one exists. Otherwise it registers a
        /// new one with BuiltInParameter set to -1.
        /// </summary>
        protected internal Data.Definition SetUserDefinition(IRepository repo, DefinitionType type) {
            var def = repo.Definitions.Select(d => d.DefinitionType == type).FirstOrDefault();
            if (def == null) {
                def = new Data.Definition() {
                    DefinitionType = type,
                    BuiltInParameter = -1,
                };
                repo.Definitions.Create(def);
            }
            return def;
        }
        
        /// <summary>
        /// The five SetParameter overloads differ only in the StorageType tag and the value passed
        /// to Set. Each returns null and creates nothing when the element is null.
        /// </summary>
        protected internal Data.Parameter SetParameter(IRepository repo, Data.Element e, Data.Definition def, string value) {
            if (e != null) {
                var param = new Data.Parameter();
                param.HostedElement = e;
                param.StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.String;
                param.Set(value);
                param.Definition = def;
                repo.Parameters.Create(param);
                return param;
            }
            return null;
        }
        
        protected internal Data.Parameter SetParameter(IRepository repo, Data.Element e, Data.Definition def, int value) {
            if (e != null) {
                var param = new Data.Parameter();
                param.HostedElement = e;
                param.StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Integer;
                param.Set(value);
                param.Definition = def;
                repo.Parameters.Create(param);
                return param;
            }
            return null;
        }
        
        protected internal Data.Parameter SetParameter(IRepository repo, Data.Element e, Data.Definition def, ElementId value) {
            if (e != null) {
                var param = new Data.Parameter();
                param.HostedElement = e;
                param.StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.ElementId;
                // The ElementId is stored as its integer value, so the row keeps the number and
                // not the Revit object.
                param.Set(value.IntegerValue);
                param.Definition = def;
                repo.Parameters.Create(param);
                return param;
            }
            return null;
        }

        protected internal Data.Parameter SetParameter(IRepository repo, Data.Element e, Data.Definition def, double value) {
            if (e != null) {
                var param = new Data.Parameter();
                param.HostedElement = e;
                param.StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Double;
                param.Set(value);
                param.Definition = def;
                repo.Parameters.Create(param);
                return param;
            }
            return null;
        }
        
        /// <summary>
        /// StoreFamily passes the zipped family file to this overload, under the BYTE definition.
        /// </summary>
        protected internal Data.Parameter SetParameter(IRepository repo, Data.Element e, Data.Definition def, byte[] value) {
            if (e != null) {
                var param = new Data.Parameter();
                param.HostedElement = e;
                param.StorageType = Zenvavan.Meltaria.Base.Data.Model.StorageType.Byte;
                param.Set(value);
                param.Definition = def;
                repo.Parameters.Create(param);
                return param;
            }
            return null;
        }
    }
}
