/*
 * Registers project parameters in a Revit document by pointing the application at an add-in shared
 * parameter file, finding or creating a named definition in one group of that file, and binding it
 * to categories as an instance or type parameter. A constructor must run first, because it records
 * the shared parameter file the application had open, switches the application's shared parameter
 * filename to the add-in file and opens that file. Each Set method then resolves the group through
 * the cached Group property, looks up or creates the definition, builds a category set and inserts
 * the binding into the document. In every path each Set method's finally block sets the
 * application's filename back to the earlier file's name, or to an empty string when no file was
 * open before. ParameterBindings.Insert changes the document, so Revit requires the caller to have
 * a transaction open; any exception is caught, optionally shown, and turned into false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Binding = Autodesk.Revit.DB.Binding;

namespace Zenvavan.Service
{
    /// <summary>
    /// 创建项目参数
    /// </summary>
    public class ProjectParameter
    {
        /// <summary>
        /// Cached Revit application, filled on first read of App from Doc.Application; the
        /// constructors and every Set method reach the application only through App.
        /// </summary>
        private Application app;

        /// <summary>
        /// Backing field for SharedFilePath: the path the constructors switch the application to.
        /// </summary>
        private string _sharedFilePath;

        /// <summary>
        /// Name of the group inside the add-in shared parameter file where definitions are looked
        /// up and created; the first constructor fixes it, the second falls back to it when given
        /// null or empty.
        /// </summary>
        private string groupName;
        /// <summary>
        /// Cache for Group; it stays null until a Set method first needs the group, then holds it
        /// for the object's lifetime.
        /// </summary>
        private DefinitionGroup _group;

        /// <summary>
        /// Shared parameter file the application had open before the switch, or null if none; its
        /// Filename is written back in every finally block.
        /// </summary>
        private DefinitionFile olddefinitionFile;

        /// <summary>
        /// Definition file opened after the switch to the add-in path; Group reads and creates
        /// groups only in this object.
        /// </summary>
        private DefinitionFile newdefinitionFile;

        /// <summary>
        /// Uses a file named AddinsSharedParameters.txt in the folder of the running assembly,
        /// creating it empty when it does not exist.
        /// </summary>
        public ProjectParameter(Document doc)
        {
            // Doc must be set first, because App reads Doc.Application on its first use below.
            Doc = doc;

            //生成程序集同目录下的共享参数文件路径。
            SharedFilePath = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName + @"\AddinsSharedParameters.txt";
            // The switch below needs an existing file to open; a newly created file has no groups,
            // so Group creates the named group in it on first use.
            if (!System.IO.File.Exists(SharedFilePath))
            {
                // File.Create returns an open stream; closing it at once leaves a zero-length file
                // and releases the handle before Revit opens the path.
                using (FileStream fs = System.IO.File.Create(SharedFilePath))
                {
                    fs.Close();
                }
            }

            // Must run before the filename changes; once the filename is switched this call would
            // return the add-in file, and the original could no longer be restored.
            olddefinitionFile = App.OpenSharedParameterFile();

            // From here the application's shared parameter file is the add-in file until a Set
            // method's finally block restores the old one.
            App.SharedParametersFilename = SharedFilePath;

            // Opening again now reads the add-in file; Group works on this object.
            newdefinitionFile = App.OpenSharedParameterFile();

            groupName = "AddinsGroup";

        }

        /// <summary>
        /// Same switch as the first constructor, but with a caller-supplied path and no existence
        /// check, so sharedFilePath must already name a file that Revit can open as a shared
        /// parameter file.
        /// </summary>
        public ProjectParameter(Document doc, string sharedFilePath,string groupName)
        {
            Doc = doc;

            SharedFilePath = sharedFilePath;

            // Captured before the switch on the next line, in the same order as the first
            // constructor, so the original file can be restored later.
            this.olddefinitionFile = this.App?.OpenSharedParameterFile();

            this.App.SharedParametersFilename = this.SharedFilePath;

            this.newdefinitionFile = this.App?.OpenSharedParameterFile();

            // For example groupName "" or null becomes "AddinsGroup", while "Pipes" is kept as
            // given.
            this.groupName = string.IsNullOrEmpty(groupName) ? "AddinsGroup" : groupName;
        }

        /// <summary>
        /// 当参数冲突时，是否弹窗显示参数冲突异常信息。
        /// </summary>
        public bool ShowError { get; set; } = false;

        /// <summary>
        /// Lazily reads the application from Doc, so Doc must be assigned before the first access.
        /// </summary>
        private Application App
        {
            get
            {
                // The first read stores Doc.Application in app; later reads return the stored
                // value without touching Doc.
                return app ?? (app = Doc.Application);
            }
        }

        private Document Doc
        {
            get; set;
        }

        private string SharedFilePath
        {
            get
            {
                return _sharedFilePath;
            }
            set
            {
                _sharedFilePath = value;
            }
        }

        /// <summary>
        /// Resolves the group in newdefinitionFile by name on the first call only: it returns the
        /// existing group, or creates it when get_Item finds none.
        /// </summary>
        private DefinitionGroup Group
        {
            get
            {
                if (_group == null)
                {
                    var g = newdefinitionFile.Groups.get_Item(this.groupName);
                    // get_Item yields null for a missing group name, and that null is what
                    // triggers creation.
                    if (g == null)
                    {
                        g = newdefinitionFile.Groups.Create(this.groupName);
                    }
                    // The assignment caches the group, so later Set calls reuse this object even
                    // after the application's filename has been set back to the old file.
                    return _group = g;
                }
                else
                {
                    return _group;
                }
            }
        }

      
        /// <summary>
        /// 添加一个项目数字参数
        /// </summary>
        public bool SetProjectNumberParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup)
        {
            // Number parameter bound to one category as an instance parameter. The lookup by name
            // lets repeated calls reuse a definition instead of creating a second one with the
            // same name.
            try
            {
                Definition definition = null;

                definition = Group.Definitions.get_Item(nameParameter);
                // Type, modifiability and description apply only when the definition is created;
                // an existing definition with this name is bound as it is, even if it has a
                // different type.
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Number);
                    // Fixed to false in this overload, so users cannot edit the value in the Revit
                    // interface; the overloads taking userModifiable let the caller choose.
                    exterparameter.UserModifiable = false;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                // Only one category is bound here; the overloads taking a params array bind
                // several at once.
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                // An instance binding gives each element of the category its own value, unlike the
                // TypeBinding used in SetProjectStringTypeParameter.
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                // The result of Insert is what the method returns on success; the parameter is
                // shown under builtInParameterGroup in element properties.
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    // Shows the base exception, the stack trace and the message together in one
                    // dialog, and only when ShowError is true.
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }
                // A thrown exception and a false result from Insert both reach the caller as
                // false, so the caller cannot tell them apart.
                return false;
            }
            finally
            {
                // Runs on success and on failure, so the application never stays pointed at the
                // add-in file after a call; with no earlier file it writes an empty string.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目数字参数
        /// </summary>
        public bool SetProjectNumberParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup, bool userModifiable)
        {
            // Same steps as the four-argument number overload, except that the caller decides
            // whether users can edit the value.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Number);
                    // Takes effect only when the definition is newly created here.
                    exterparameter.UserModifiable = userModifiable;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = this.Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }
                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename whether the binding succeeded or
                // threw.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目数字参数
        /// </summary>
        public bool SetProjectNumberParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup, bool userModifiable, bool isVisible)
        {
            // Same as the previous number overload, adding control over whether the parameter is
            // visible.
            try
            {
                Definition definition = null;

                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Number);
                    exterparameter.UserModifiable = userModifiable;
                    // With isVisible false the created parameter is hidden from the user
                    // interface, while its values stay readable through the API.
                    exterparameter.Visible = isVisible;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = this.Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }
                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup)
        {
            // Text counterpart of the four-argument number overload: one category, an instance
            // binding, and the value not editable by users.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    // ParameterType.Text is the only difference from the number version; a
                    // definition found by name keeps its own type.
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text);
                    exterparameter.UserModifiable = false;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }
                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename even when the lookup or the
                // binding throws.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup, bool userModifiable)
        {
            // Text parameter on one category, with user modifiability chosen by the caller.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text);
                    exterparameter.UserModifiable = userModifiable;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }
                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, string stringTips, BuiltInCategory buildInCategoryId, BuiltInParameterGroup builtInParameterGroup, bool userModifiable, bool isVisible)
        {
            // Text parameter on one category, with both modifiability and visibility chosen by the
            // caller.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text);
                    exterparameter.UserModifiable = userModifiable;
                    // Visibility is fixed at creation; a later call with a different isVisible
                    // does not change an existing definition.
                    exterparameter.Visible = isVisible;
                    exterparameter.Description = stringTips;
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                Category c = this.Doc.Settings.Categories.get_Item(buildInCategoryId);
                cs.Insert(c);
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);
                var _back = Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);

                //设置应用程序的共享参数为原来的共享参数文件。
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";

                return _back;
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }



        /// <summary>
        /// 添加一个项目字符参数(类型参数)
        /// </summary>
        public bool SetProjectStringTypeParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, params BuiltInCategory[] buildInCategoriesId)
        {
            // Binds a text parameter as a type parameter to every category in the params array,
            // under the fixed PG_DATA group.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                // The guid is used only when the definition is created. If a definition with this
                // name already exists, its own GUID is kept and the argument is ignored; for
                // example, two calls with the same name and different GUIDs both bind the first
                // definition.
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                // The properties group is fixed here; the overloads taking builtInParameterGroup
                // let the caller choose it.
                BuiltInParameterGroup builtInParameterGroup = BuiltInParameterGroup.PG_DATA;
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    // Each listed category is looked up in the document's settings; an empty array
                    // leaves the set empty.
                    var c = Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                // A type binding stores one value per element type, shared by all instances of
                // that type.
                TypeBinding instance = App.Create.NewTypeBinding(cs);

                // Returns Insert's result directly; the filename restore is left to the finally
                // block alone.
                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, params BuiltInCategory[] buildInCategoriesId)
        {
            // Text instance parameter bound to several categories, with the GUID, modifiability
            // and visibility taken from the caller, under the fixed PG_DATA group.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                // Fixed properties group, as in the type-parameter method above.
                BuiltInParameterGroup builtInParameterGroup = BuiltInParameterGroup.PG_DATA;
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                // Instance binding over the whole category set, so every listed category gets the
                // parameter per element.
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, BuiltInParameterGroup builtInParameterGroup, params BuiltInCategory[] buildInCategoriesId)
        {
            // Like the previous overload, but the caller also chooses the properties group the
            // parameter appears under.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                // One set collects all the listed categories, so a single Insert binds the
                // parameter to all of them.
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目字符参数
        /// </summary>
        public bool SetProjectStringParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, BuiltInParameterGroup builtInParameterGroup, string description, params BuiltInCategory[] buildInCategoriesId)
        {
            // Most complete text overload: adds a description to the GUID, modifiability,
            // visibility and group already taken by the previous one.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Text)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                        Description = description
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = this.App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = this.Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }


        /// <summary>
        /// 添加一个项目数字参数
        /// </summary>
        public bool SetProjectNumberParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, BuiltInParameterGroup builtInParameterGroup, string description, params BuiltInCategory[] buildInCategoriesId)
        {
            // Number counterpart of the most complete text overload, binding an instance parameter
            // to several categories.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    // ParameterType.Number is the only difference from the matching text overload.
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Number)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                        Description = description
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = this.App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = this.Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }


        /// <summary>
        /// 添加一个项目长度参数
        /// </summary>
        public bool SetProjectLengthParameter(string nameParameter, Guid guid, bool userModifiable, bool isVisible, BuiltInParameterGroup builtInParameterGroup, string description, params BuiltInCategory[] buildInCategoriesId)
        {
            // Length counterpart of the full number overload; ParameterType.Length makes values
            // carry length units rather than plain numbers.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, ParameterType.Length)
                    {
                        UserModifiable = userModifiable,
                        Visible = isVisible,
                        GUID = guid,
                        Description = description
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }

        /// <summary>
        /// 添加一个项目参数
        /// </summary>
        public bool SetProjectParameter(string nameParameter, Guid guid,ParameterType parameterType, BuiltInParameterGroup builtInParameterGroup, params BuiltInCategory[] buildInCategoriesId)
        {
            // Generic form: the caller supplies the parameter type, while a newly created
            // definition is always user-modifiable and visible, and no description is set.
            try
            {
                Definition definition = null;
                definition = Group.Definitions.get_Item(nameParameter);
                if (definition == null)
                {
                    // Any ParameterType value passed in is used as is; an existing definition
                    // found by name keeps its own type regardless.
                    ExternalDefinitionCreationOptions exterparameter = new ExternalDefinitionCreationOptions(nameParameter, parameterType)
                    {
                        UserModifiable = true,
                        Visible = true,
                        GUID = guid,
                    };
                    definition = Group.Definitions.Create(exterparameter);
                }
                CategorySet cs = App.Create.NewCategorySet();
                //添加参数所对应的类别。
                foreach (var item in buildInCategoriesId)
                {
                    var c = Doc.Settings.Categories.get_Item(item);
                    cs.Insert(c);
                }
                // Instance binding across all listed categories under the caller's properties
                // group.
                InstanceBinding instance = App.Create.NewInstanceBinding(cs);

                return Doc.ParameterBindings.Insert(definition, instance, builtInParameterGroup);
            }
            catch (Exception ex)
            {
                if (ShowError)
                {
                    System.Windows.Forms.MessageBox.Show(ex.GetBaseException() + "\n" + ex.StackTrace + "\n" + ex.Message);
                }

                return false;
            }
            finally
            {
                // Restores the earlier shared parameter filename on every path out of the method.
                App.SharedParametersFilename = olddefinitionFile?.Filename ?? "";
            }
        }
    }
}
