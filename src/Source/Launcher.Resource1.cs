namespace Launcher {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    public class Resource1 {
        
        private static ResourceManager resourceMan;
        
        private static CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("Launcher.Resource1", typeof(Resource1).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;Auto backup file not found&gt;
        /// </summary>
        public static string ErrorAutoBackupNotFound {
            get {
                return ResourceManager.GetString("ErrorAutoBackupNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to copy to clipboard.
        /// </summary>
        public static string ErrorClipboardFailed {
            get {
                return ResourceManager.GetString("ErrorClipboardFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate command.
        /// </summary>
        public static string ErrorDuplicateCommand {
            get {
                return ResourceManager.GetString("ErrorDuplicateCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate group.
        /// </summary>
        public static string ErrorDuplicateGroup {
            get {
                return ResourceManager.GetString("ErrorDuplicateGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Input is empty.
        /// </summary>
        public static string ErrorEmptyInput {
            get {
                return ResourceManager.GetString("ErrorEmptyInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid code.
        /// </summary>
        public static string ErrorInvalidCode {
            get {
                return ResourceManager.GetString("ErrorInvalidCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid text contains.
        /// </summary>
        public static string ErrorInvalidLink {
            get {
                return ResourceManager.GetString("ErrorInvalidLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid path.
        /// </summary>
        public static string ErrorInvalidPath {
            get {
                return ResourceManager.GetString("ErrorInvalidPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot move to sub-group.
        /// </summary>
        public static string ErrorMoveToSubGroup {
            get {
                return ResourceManager.GetString("ErrorMoveToSubGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Changed.
        /// </summary>
        public static string ErrorNoChanged {
            get {
                return ResourceManager.GetString("ErrorNoChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Found.
        /// </summary>
        public static string ErrorNotFound {
            get {
                return ResourceManager.GetString("ErrorNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot execute in root group.
        /// </summary>
        public static string ErrorRootGroup {
            get {
                return ResourceManager.GetString("ErrorRootGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        public static System.Drawing.Icon IconApp {
            get {
                object obj = ResourceManager.GetObject("IconApp", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        public static System.Drawing.Icon IconFolder {
            get {
                object obj = ResourceManager.GetObject("IconFolder", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (アイコン).
        /// </summary>
        public static System.Drawing.Icon IconGroup {
            get {
                object obj = ResourceManager.GetObject("IconGroup", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon similar to (Icon).
        /// </summary>
        public static System.Drawing.Icon IconNetwork {
            get {
                object obj = ResourceManager.GetObject("IconNetwork", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageClose {
            get {
                object obj = ResourceManager.GetObject("ImageClose", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageData {
            get {
                object obj = ResourceManager.GetObject("ImageData", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageFile {
            get {
                object obj = ResourceManager.GetObject("ImageFile", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageFolder {
            get {
                object obj = ResourceManager.GetObject("ImageFolder", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageLauncher {
            get {
                object obj = ResourceManager.GetObject("ImageLauncher", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageMonth {
            get {
                object obj = ResourceManager.GetObject("ImageMonth", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageRoot {
            get {
                object obj = ResourceManager.GetObject("ImageRoot", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageSettings {
            get {
                object obj = ResourceManager.GetObject("ImageSettings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ImageYear {
            get {
                object obj = ResourceManager.GetObject("ImageYear", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to　append　%s　.
        /// </summary>
        public static string MsgAppendCommandOK {
            get {
                return ResourceManager.GetString("MsgAppendCommandOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure?.
        /// </summary>
        public static string MsgBoxConfirm {
            get {
                return ResourceManager.GetString("MsgBoxConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure want to save?.
        /// </summary>
        public static string MsgBoxConfirmSave {
            get {
                return ResourceManager.GetString("MsgBoxConfirmSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canceled.
        /// </summary>
        public static string MsgCanceled {
            get {
                return ResourceManager.GetString("MsgCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copied.
        /// </summary>
        public static string MsgCopied {
            get {
                return ResourceManager.GetString("MsgCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Discard your changes?.
        /// </summary>
        public static string MsgDiscardConfirm {
            get {
                return ResourceManager.GetString("MsgDiscardConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This item is already registered.
        /// </summary>
        public static string MsgDuplicate {
            get {
                return ResourceManager.GetString("MsgDuplicate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Already contained in command list.
        ///command = %s.
        /// </summary>
        public static string MsgDuplicateCommand {
            get {
                return ResourceManager.GetString("MsgDuplicateCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initialized.
        /// </summary>
        public static string MsgInitialized {
            get {
                return ResourceManager.GetString("MsgInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing now.
        ///Please wait....
        /// </summary>
        public static string MsgInitializing {
            get {
                return ResourceManager.GetString("MsgInitializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 　Invoked command　%s　.
        /// </summary>
        public static string MsgInvokedCommand {
            get {
                return ResourceManager.GetString("MsgInvokedCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invoked explorer
        ///fullpath = %s.
        /// </summary>
        public static string MsgInvokedExplorer {
            get {
                return ResourceManager.GetString("MsgInvokedExplorer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loaded.
        /// </summary>
        public static string MsgLoaded {
            get {
                return ResourceManager.GetString("MsgLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saved.
        /// </summary>
        public static string MsgSaved {
            get {
                return ResourceManager.GetString("MsgSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selecct language.
        /// </summary>
        public static string MsgSelectLanguage {
            get {
                return ResourceManager.GetString("MsgSelectLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append command.
        /// </summary>
        public static string OpeAppendCommand {
            get {
                return ResourceManager.GetString("OpeAppendCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append new group.
        /// </summary>
        public static string OpeAppendGroup {
            get {
                return ResourceManager.GetString("OpeAppendGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append Web link.
        /// </summary>
        public static string OpeAppendLink {
            get {
                return ResourceManager.GetString("OpeAppendLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move command to bottom.
        /// </summary>
        public static string OpeBottomCommand {
            get {
                return ResourceManager.GetString("OpeBottomCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drop command.
        /// </summary>
        public static string OpeDropCommand {
            get {
                return ResourceManager.GetString("OpeDropCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drop files.
        /// </summary>
        public static string OpeDropFile {
            get {
                return ResourceManager.GetString("OpeDropFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drop group.
        /// </summary>
        public static string OpeDropGroup {
            get {
                return ResourceManager.GetString("OpeDropGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit command.
        /// </summary>
        public static string OpeEditCommand {
            get {
                return ResourceManager.GetString("OpeEditCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove command.
        /// </summary>
        public static string OpeRemoveCommand {
            get {
                return ResourceManager.GetString("OpeRemoveCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove group.
        /// </summary>
        public static string OpeRemoveGroup {
            get {
                return ResourceManager.GetString("OpeRemoveGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename group.
        /// </summary>
        public static string OpeRenameGroup {
            get {
                return ResourceManager.GetString("OpeRenameGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move command to top.
        /// </summary>
        public static string OpeTopCommand {
            get {
                return ResourceManager.GetString("OpeTopCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap session_properties {
            get {
                object obj = ResourceManager.GetObject("session_properties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alias.
        /// </summary>
        public static string StrAlias {
            get {
                return ResourceManager.GetString("StrAlias", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Argument.
        /// </summary>
        public static string StrArgument {
            get {
                return ResourceManager.GetString("StrArgument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Working dir.
        /// </summary>
        public static string StrDirectory {
            get {
                return ResourceManager.GetString("StrDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        public static string StrFullpath {
            get {
                return ResourceManager.GetString("StrFullpath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NewGroup.
        /// </summary>
        public static string StrNewGroup {
            get {
                return ResourceManager.GetString("StrNewGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not Found.
        /// </summary>
        public static string StrNotFound {
            get {
                return ResourceManager.GetString("StrNotFound", resourceCulture);
            }
        }
    }
}
