namespace CalsaVel.Vegas.MobileSync {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class LocalizedStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LocalizedStrings() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CalsaVel.Vegas.MobileSync.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CommandName_ManageMobileClips {
            get { return ResourceManager.GetString("CommandName_ManageMobileClips", resourceCulture); }
        }

        internal static string CommandName_MobileSync {
            get { return ResourceManager.GetString("CommandName_MobileSync", resourceCulture); }
        }

        internal static string Err_MissingDirectory {
            get { return ResourceManager.GetString("Err_MissingDirectory", resourceCulture); }
        }

        internal static string Err_MissingProjectFile {
            get { return ResourceManager.GetString("Err_MissingProjectFile", resourceCulture); }
        }

        internal static string Err_NoProjectMedia {
            get { return ResourceManager.GetString("Err_NoProjectMedia", resourceCulture); }
        }

        internal static string Err_NoTemplate {
            get { return ResourceManager.GetString("Err_NoTemplate", resourceCulture); }
        }

        internal static string Err_RenderStartFail {
            get { return ResourceManager.GetString("Err_RenderStartFail", resourceCulture); }
        }

        internal static string Err_Render_Failed {
            get { return ResourceManager.GetString("Err_Render_Failed", resourceCulture); }
        }

        internal static string Err_Sidecar_Write_Failed {
            get { return ResourceManager.GetString("Err_Sidecar_Write_Failed", resourceCulture); }
        }

        internal static string Err_Unexpected {
            get { return ResourceManager.GetString("Err_Unexpected", resourceCulture); }
        }

        internal static string Info_PrepareDone {
            get { return ResourceManager.GetString("Info_PrepareDone", resourceCulture); }
        }

        internal static string Info_PrepareDoneTitle {
            get { return ResourceManager.GetString("Info_PrepareDoneTitle", resourceCulture); }
        }

        internal static string Replace_File_String {
            get { return ResourceManager.GetString("Replace_File_String", resourceCulture); }
        }

        internal static string String_AlreadyPrepared {
            get { return ResourceManager.GetString("String_AlreadyPrepared", resourceCulture); }
        }

        internal static string String_Missing_File {
            get { return ResourceManager.GetString("String_Missing_File", resourceCulture); }
        }

        internal static string String_NoActionNeeded {
            get { return ResourceManager.GetString("String_NoActionNeeded", resourceCulture); }
        }

        internal static string String_Save_Project {
            get { return ResourceManager.GetString("String_Save_Project", resourceCulture); }
        }

        internal static string String_Unsaved_Project {
            get { return ResourceManager.GetString("String_Unsaved_Project", resourceCulture); }
        }

        internal static string UntitledProjectName {
            get { return ResourceManager.GetString("UntitledProjectName", resourceCulture); }
        }

        internal static string Warn_NoSidecar {
            get { return ResourceManager.GetString("Warn_NoSidecar", resourceCulture); }
        }

        internal static string Warn_Overwrite_file {
            get { return ResourceManager.GetString("Warn_Overwrite_file", resourceCulture); }
        }

        internal static string Warn_SaveProject_Base {
            get { return ResourceManager.GetString("Warn_SaveProject_Base", resourceCulture); }
        }

        internal static string Warn_SaveProject_Modified {
            get { return ResourceManager.GetString("Warn_SaveProject_Modified", resourceCulture); }
        }

        internal static string Warn_SaveProject_Untitled {
            get { return ResourceManager.GetString("Warn_SaveProject_Untitled", resourceCulture); }
        }
    }
}
