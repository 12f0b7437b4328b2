using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;

namespace Zenvavan.Service
{
    /// <summary>
    /// Warpper for Extensible Storage data read and write.
    /// 拓展域数据接口
    /// </summary>
    public static class ExtensibleStorageExtension
    {
        private const string SingleStringFiledName = "SingleStringForAll";
        private const string SingleArrayFiledName = "SingleArrayForAll";
        private const string DataStorageName = "ZenvavanServiceDataStorage";


        /// <summary>
        /// Set object data into an element.
        /// 给元素设置拓展域数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="e">Element to be set ExtensibleStorage within.装载拓展域数据的元素</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <returns>SchemaGUID, when obj is null return Guid.Empty.拓展域GUID, 对象为空返回Guid.Empty</returns>
        [Obsolete("This method will soon be deprecated. Use SetData<T>(T obj, Guid guid) instead.")]
        public static Guid SetData<T>(this Element e, T obj)
        {
            // A fresh guid is generated per call, so the returned guid must be kept to read the
            // data back.
            if (obj != null)
            {
                var guid = Guid.NewGuid();
                _SetData<T>(e, obj, guid);
                return guid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Set object data into an element.
        /// 给元素设置拓展域数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="e">Element to be set ExtensibleStorage within.装载拓展域数据的元素</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <param name="guid">SchemaGUID.拓展域GUID</param>
        /// <returns>SchemaGUID, when storing defeated return Guid.Empty.拓展域GUID, 储存失败返回Guid.Empty</returns>
        public static Guid SetData<T>(this Element e, T obj, Guid guid)
        {
            return _SetData<T>(e, obj, guid);
        }

        /// <summary>
        /// Set object data into Data Storage of a document.
        /// 给文档的Data Storage元素设置拓展域数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="doc">Document to be set ExtensibleStorage within.装载拓展域数据的文档</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <returns>SchemaGUID, when storing defeated return Guid.Empty.拓展域GUID, 储存失败返回Guid.Empty</returns>
        [Obsolete("This method will soon be deprecated. Use SetData<T>(T obj, Guid guid) instead.")]
        public static Guid SetData<T>(this Document doc, T obj)
        {
            // A new DataStorage is created on every call, so repeated calls leave several storage
            // elements in the document.
            DataStorage ds = DataStorage.Create(doc);
            var schemaGUID = _SetData<T>(ds, obj, Guid.NewGuid());
            if (schemaGUID != Guid.Empty)
            {
                // The storage is named after the schema guid so the guid overload can find it
                // again by name.
                ds.Name = schemaGUID.ToString();
                return schemaGUID;
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Set object data into Data Storage of a document.
        /// 给文档的Data Storage元素设置拓展域数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="doc">Document to be set ExtensibleStorage within.装载拓展域数据的文档</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <param name="guid">SchemaGUID.拓展域GUID</param>
        /// <returns>SchemaGUID, when storing defeated return Guid.Empty.拓展域GUID, 储存失败返回Guid.Empty</returns>
        public static Guid SetData<T>(this Document doc, T obj, Guid guid)
        {
            DataStorage ds = null;
            // Finds an existing storage by its name equal to the guid string; without a match a
            // new one is created, so the caller needs an open transaction either way.
            var elementExsists = new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).ToElements().FirstOrDefault(e => e.Name == guid.ToString());
            if (elementExsists == null)
            {
                ds = DataStorage.Create(doc);
            }
            else
            {
                ds = elementExsists as DataStorage;
            }

            var schemaGUID = _SetData<T>(ds, obj, guid);
            if (schemaGUID != Guid.Empty)
            {
                ds.Name = schemaGUID.ToString();
                return schemaGUID;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Get data information object from an element's Extensible Storage.
        /// 获取元素中数据的信息
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="e">Element to read data from.读取数据的元素</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Data information Class object.数据类对象</returns>
        public static T GetData<T>(this Element e, Guid schemaGUID)
        {
            // Lookup returns null when no schema with that guid is loaded, which yields
            // default(T).
            Schema sch = Schema.Lookup(schemaGUID);
            if (sch != null)
            {
                return _GetObject<T>(e.GetEntity(sch));
            }
            return default(T);
        }


        /// <summary>
        /// Get data information object from an document's Data Storage Extensible Storage.
        /// 获取文档的Data Storage元素中的数据的信息
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="doc">Document to read data from.读取数据的文档</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Data information Class object.数据类对象</returns>
        public static T GetData<T>(this Document doc, Guid schemaGUID)
        {
            Schema sch = Schema.Lookup(schemaGUID);
            if (sch != null)
            {
                // The document overloads search storage by entity rather than by name, taking the
                // first DataStorage holding a valid entity of this schema.
                Element storage = _GetStorage(doc, sch);
                if (storage != null)
                    return _GetObject<T>(storage.GetEntity(sch));
                else
                    return default(T);
            }
            return default(T);
        }

        /// <summary>
        /// Edit dats within an element's Extensible Storage.
        /// 修改元素拓展域中的数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="e">Element to be set ExtensibleStorage within.装载拓展域数据的元素</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Success or defeated.是否成功修改</returns>
        public static bool EditData<T>(this Element e, T obj, Guid schemaGUID)
        {
            Schema sch = Schema.Lookup(schemaGUID);
            return sch != null && _EditObject<T>(obj, sch, e);
        }


        /// <summary>
        /// Edit dats within an document's Data Storage Extensible Storage.
        /// 修改文档Data Storage中拓展域的数据
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="doc">Document to be set ExtensibleStorage within.装载拓展域数据的文档</param>
        /// <param name="obj">Data information object.数据类对象</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Success or defeated.是否成功修改</returns>
        public static bool EditData<T>(this Document doc, T obj, Guid schemaGUID)
        {
            Schema sch = Schema.Lookup(schemaGUID);

            DataStorage data = null;
            // This loop repeats _GetStorage; only the first matching storage is edited.
            foreach (DataStorage item in new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).Cast<DataStorage>())
            {
                if (sch != null && item.GetEntity(sch).IsValid())
                {
                    data = item;
                    break;
                }
            }

            if (data != null)
            {
                return _EditObject(obj, sch, data);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delete existing schames within an element.
        /// 删除元素中已有的拓展域数据
        /// </summary>
        /// <param name="e">Certain element.指定元素</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Success or failed.是否成功删除</returns>
        public static bool DeleteData(this Element e, Guid schemaGUID)
        {
            Schema sch = Schema.Lookup(schemaGUID);
            // A guid with no loaded schema gives a null schema here, which reports false.
            Entity ent = sch == null ? null : e.GetEntity(sch);
            if (ent != null && ent.IsValid())
            {
                e.DeleteEntity(sch);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delete existing schames within an document's Data Storage element.
        /// 删除文档Data Storage元素中已有的拓展域数据
        /// </summary>
        /// <param name="doc">Certain document.指定文档</param>
        /// <param name="schemaGUID">SchemaGUID.拓展域GUID</param>
        /// <returns>Success or failed.是否成功删除</returns>
        public static bool DeleteData(this Document doc, Guid schemaGUID)
        {
            Schema sch = Schema.Lookup(schemaGUID);
            Element data = sch == null ? null : _GetStorage(doc, sch);
            if (data == null)
            {
                return false;
            }
            Entity ent = data.GetEntity(sch);
            if (ent != null && ent.IsValid())
            {
                data.DeleteEntity(sch);
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Private Methods
        /// <summary>
        /// Sets json serialized single string in an element, which is a default helper method.
        /// 默认给元素设置序列化对象的json字符串
        /// </summary>
        /// <typeparam name="T">Data information Class type.数据类类型</typeparam>
        /// <param name="e">Element.元素</param>
        /// <param name="obj">Data information obj.数据类数据对象</param>
        /// <param name="guid">SchemaGUID.拓展域GUID</param>
        /// <returns>Success.成功则返回guid</returns>
        private static Guid _SetData<T>(Element e, T obj, Guid guid)
        {
            // A null obj stores nothing and returns Guid.Empty.
            if (obj != null)
            {
                // A schema already registered under this guid is reused; Revit refuses to build
                // a second one with the same guid.
                Schema schema = Schema.Lookup(guid);
                if (schema == null)
                {
                    SchemaBuilder sb = new SchemaBuilder(guid);
                    string Ustr = guid.ToString("N");                   //去掉guid自带的-
                    // The schema name must start with a letter, hence the prefix; "N" format removes
                    // hyphens, which are not allowed in schema names.
                    sb.SetSchemaName("ID" + Ustr);                      //单个拓展域名称 拓展域名称只能以英文字母开头
                    // Every schema stores the whole object as one JSON string in this single field,
                    // which _EditObject and _GetObject also read and write.
                    sb.AddSimpleField(SingleStringFiledName, typeof(string));  //单个字符串作为键
                    schema = sb.Finish();
                }

                var dataInfoOfT = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream())
                {
                    dataInfoOfT.WriteObject(ms, obj);
                    string json = Encoding.UTF8.GetString(ms.ToArray());
                    Entity entity = new Entity(schema);
                    entity.Set<string>(SingleStringFiledName, json);
                    e.SetEntity(entity);
                }

                // Reading the entity back confirms the write; an invalid result is reported as
                // Guid.Empty rather than thrown.
                if (!e.GetEntity(Schema.Lookup(guid)).IsValid())
                {
                    return Guid.Empty;
                }

                return guid;
            }
            else
            {
                return Guid.Empty;
            }
        }

        private static Element _GetStorage(Document doc, Schema sch)
        {
            DataStorage data = null;
            foreach (DataStorage item in new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).Cast<DataStorage>())
            {
                if (item.GetEntity(sch).IsValid())
                {
                    data = item;
                    break;
                }
            }
            return data;
        }


        /// <summary>
        /// Returns false when the element has no valid entity of this schema, so editing never
        /// creates data.
        /// </summary>
        private static bool _EditObject<T>(T o, Schema sch, Element data)
        {
            Entity ent = data.GetEntity(sch);
            if (ent != null && ent.IsValid())
            {
                // The old entity is removed before the new one is written with the same schema, so
                // the stored JSON is replaced whole rather than merged.
                data.DeleteEntity(sch);
                Entity newEntity = new Entity(sch);
                var dataInfoOfT = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream())
                {
                    dataInfoOfT.WriteObject(ms, o);
                    string json = Encoding.UTF8.GetString(ms.ToArray());
                    newEntity.Set<string>(SingleStringFiledName, json);
                    data.SetEntity(newEntity);
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A null or invalid entity, or JSON that deserializes to another type, gives default(T).
        /// </summary>
        private static T _GetObject<T>(Entity ent)
        {
            T result = default(T);
            if (ent != null && ent.IsValid())
            {
                string jsonString = ent.Get<string>(SingleStringFiledName);
                var dataInfoOfT = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
                {
                    // ReadObject throws on malformed JSON or a contract mismatch with T; the
                    // exception is not caught here.
                    object ob = dataInfoOfT.ReadObject(ms);
                    if (ob is T)
                    {
                        result = (T)ob;
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
