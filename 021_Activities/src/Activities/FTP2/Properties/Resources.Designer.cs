namespace Activities.FTP2.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.FTP2.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CloseConnection_Description {
            get {
                return ResourceManager.GetString("CloseConnection_Description", resourceCulture);
            }
        }
        
        internal static string CloseConnection_Representation {
            get {
                return ResourceManager.GetString("CloseConnection_Representation", resourceCulture);
            }
        }
        
        internal static string CloseConnection_ScreenName {
            get {
                return ResourceManager.GetString("CloseConnection_ScreenName", resourceCulture);
            }
        }
        
        internal static string Connection_Description {
            get {
                return ResourceManager.GetString("Connection_Description", resourceCulture);
            }
        }
        
        internal static string Connection_ScreenName {
            get {
                return ResourceManager.GetString("Connection_ScreenName", resourceCulture);
            }
        }
        
        internal static string ConnectionName_Description {
            get {
                return ResourceManager.GetString("ConnectionName_Description", resourceCulture);
            }
        }
        
        internal static string ConnectionName_ScreenName {
            get {
                return ResourceManager.GetString("ConnectionName_ScreenName", resourceCulture);
            }
        }
        
        internal static string CreateConnection_Description {
            get {
                return ResourceManager.GetString("CreateConnection_Description", resourceCulture);
            }
        }
        
        internal static string CreateConnection_Representation {
            get {
                return ResourceManager.GetString("CreateConnection_Representation", resourceCulture);
            }
        }
        
        internal static string CreateConnection_ScreenName {
            get {
                return ResourceManager.GetString("CreateConnection_ScreenName", resourceCulture);
            }
        }
        
        internal static string CreateDirectory_Description {
            get {
                return ResourceManager.GetString("CreateDirectory_Description", resourceCulture);
            }
        }
        
        internal static string CreateDirectory_Representation {
            get {
                return ResourceManager.GetString("CreateDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string CreateDirectory_ScreenName {
            get {
                return ResourceManager.GetString("CreateDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string DeleteDirectory_Description {
            get {
                return ResourceManager.GetString("DeleteDirectory_Description", resourceCulture);
            }
        }
        
        internal static string DeleteDirectory_Representation {
            get {
                return ResourceManager.GetString("DeleteDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string DeleteDirectory_ScreenName {
            get {
                return ResourceManager.GetString("DeleteDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string DeleteFile_Description {
            get {
                return ResourceManager.GetString("DeleteFile_Description", resourceCulture);
            }
        }
        
        internal static string DeleteFile_Representation {
            get {
                return ResourceManager.GetString("DeleteFile_Representation", resourceCulture);
            }
        }
        
        internal static string DeleteFile_ScreenName {
            get {
                return ResourceManager.GetString("DeleteFile_ScreenName", resourceCulture);
            }
        }
        
        internal static string DirectoryItemsList_Description {
            get {
                return ResourceManager.GetString("DirectoryItemsList_Description", resourceCulture);
            }
        }
        
        internal static string DirectoryItemsList_ScreenName {
            get {
                return ResourceManager.GetString("DirectoryItemsList_ScreenName", resourceCulture);
            }
        }
        
        internal static string DirectoryName_Description {
            get {
                return ResourceManager.GetString("DirectoryName_Description", resourceCulture);
            }
        }
        
        internal static string DirectoryName_ScreenName {
            get {
                return ResourceManager.GetString("DirectoryName_ScreenName", resourceCulture);
            }
        }
        
        internal static string DownloadDirectory_Description {
            get {
                return ResourceManager.GetString("DownloadDirectory_Description", resourceCulture);
            }
        }
        
        internal static string DownloadDirectory_Representation {
            get {
                return ResourceManager.GetString("DownloadDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string DownloadDirectory_ScreenName {
            get {
                return ResourceManager.GetString("DownloadDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string DownloadFile_Description {
            get {
                return ResourceManager.GetString("DownloadFile_Description", resourceCulture);
            }
        }
        
        internal static string DownloadFile_Representation {
            get {
                return ResourceManager.GetString("DownloadFile_Representation", resourceCulture);
            }
        }
        
        internal static string DownloadFile_ScreenName {
            get {
                return ResourceManager.GetString("DownloadFile_ScreenName", resourceCulture);
            }
        }
        
        internal static string FolderItems_Description {
            get {
                return ResourceManager.GetString("FolderItems_Description", resourceCulture);
            }
        }
        
        internal static string FolderItems_ScreenName {
            get {
                return ResourceManager.GetString("FolderItems_ScreenName", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_ClientNotConnected {
            get {
                return ResourceManager.GetString("FTP_Exception_ClientNotConnected", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_DirectoryAlreadyExists {
            get {
                return ResourceManager.GetString("FTP_Exception_DirectoryAlreadyExists", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_DirectoryNotFound {
            get {
                return ResourceManager.GetString("FTP_Exception_DirectoryNotFound", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_EmptyPath {
            get {
                return ResourceManager.GetString("FTP_Exception_EmptyPath", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_FileAlreadyExists {
            get {
                return ResourceManager.GetString("FTP_Exception_FileAlreadyExists", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_FileNotFound {
            get {
                return ResourceManager.GetString("FTP_Exception_FileNotFound", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_InvalidChars {
            get {
                return ResourceManager.GetString("FTP_Exception_InvalidChars", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_NameEndsWithDot {
            get {
                return ResourceManager.GetString("FTP_Exception_NameEndsWithDot", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_NameStartsWithDot {
            get {
                return ResourceManager.GetString("FTP_Exception_NameStartsWithDot", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_ParentDirectoryNotFound {
            get {
                return ResourceManager.GetString("FTP_Exception_ParentDirectoryNotFound", resourceCulture);
            }
        }
        
        internal static string FTP_Exception_PathSymbolsInName {
            get {
                return ResourceManager.GetString("FTP_Exception_PathSymbolsInName", resourceCulture);
            }
        }
        
        internal static string GetDirectoryInfo_Description {
            get {
                return ResourceManager.GetString("GetDirectoryInfo_Description", resourceCulture);
            }
        }
        
        internal static string GetDirectoryInfo_ScreenName {
            get {
                return ResourceManager.GetString("GetDirectoryInfo_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetElementsList_Description {
            get {
                return ResourceManager.GetString("GetElementsList_Description", resourceCulture);
            }
        }
        
        internal static string GetElementsList_Representation {
            get {
                return ResourceManager.GetString("GetElementsList_Representation", resourceCulture);
            }
        }
        
        internal static string GetElementsList_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsList_ScreenName", resourceCulture);
            }
        }
        
        internal static string Host_Description {
            get {
                return ResourceManager.GetString("Host_Description", resourceCulture);
            }
        }
        
        internal static string Host_ScreenName {
            get {
                return ResourceManager.GetString("Host_ScreenName", resourceCulture);
            }
        }
        
        internal static string LocalDirectoryPath_Description {
            get {
                return ResourceManager.GetString("LocalDirectoryPath_Description", resourceCulture);
            }
        }
        
        internal static string LocalDirectoryPath_ScreenName {
            get {
                return ResourceManager.GetString("LocalDirectoryPath_ScreenName", resourceCulture);
            }
        }
        
        internal static string LocalFilePath_Description {
            get {
                return ResourceManager.GetString("LocalFilePath_Description", resourceCulture);
            }
        }
        
        internal static string LocalFilePath_ScreenName {
            get {
                return ResourceManager.GetString("LocalFilePath_ScreenName", resourceCulture);
            }
        }
        
        internal static string LocalParentDirectoryPath_Description {
            get {
                return ResourceManager.GetString("LocalParentDirectoryPath_Description", resourceCulture);
            }
        }
        
        internal static string LocalParentDirectoryPath_ScreenName {
            get {
                return ResourceManager.GetString("LocalParentDirectoryPath_ScreenName", resourceCulture);
            }
        }
        
        internal static string MoveDirectory_Description {
            get {
                return ResourceManager.GetString("MoveDirectory_Description", resourceCulture);
            }
        }
        
        internal static string MoveDirectory_Representation {
            get {
                return ResourceManager.GetString("MoveDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string MoveDirectory_ScreenName {
            get {
                return ResourceManager.GetString("MoveDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string MoveFile_Description {
            get {
                return ResourceManager.GetString("MoveFile_Description", resourceCulture);
            }
        }
        
        internal static string MoveFile_Representation {
            get {
                return ResourceManager.GetString("MoveFile_Representation", resourceCulture);
            }
        }
        
        internal static string MoveFile_ScreenName {
            get {
                return ResourceManager.GetString("MoveFile_ScreenName", resourceCulture);
            }
        }
        
        internal static string NewDirectoryName_Description {
            get {
                return ResourceManager.GetString("NewDirectoryName_Description", resourceCulture);
            }
        }
        
        internal static string NewDirectoryName_ScreenName {
            get {
                return ResourceManager.GetString("NewDirectoryName_ScreenName", resourceCulture);
            }
        }
        
        internal static string NewFileName_Description {
            get {
                return ResourceManager.GetString("NewFileName_Description", resourceCulture);
            }
        }
        
        internal static string NewFileName_ScreenName {
            get {
                return ResourceManager.GetString("NewFileName_ScreenName", resourceCulture);
            }
        }
        
        internal static string Password_Description {
            get {
                return ResourceManager.GetString("Password_Description", resourceCulture);
            }
        }
        
        internal static string Password_ScreenName {
            get {
                return ResourceManager.GetString("Password_ScreenName", resourceCulture);
            }
        }
        
        internal static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        internal static string PathExistence_Description {
            get {
                return ResourceManager.GetString("PathExistence_Description", resourceCulture);
            }
        }
        
        internal static string PathExistence_ScreenName {
            get {
                return ResourceManager.GetString("PathExistence_ScreenName", resourceCulture);
            }
        }
        
        internal static string PathExists_Description {
            get {
                return ResourceManager.GetString("PathExists_Description", resourceCulture);
            }
        }
        
        internal static string PathExists_Options0 {
            get {
                return ResourceManager.GetString("PathExists_Options0", resourceCulture);
            }
        }
        
        internal static string PathExists_Options0_Description {
            get {
                return ResourceManager.GetString("PathExists_Options0_Description", resourceCulture);
            }
        }
        
        internal static string PathExists_Options0_Representation {
            get {
                return ResourceManager.GetString("PathExists_Options0_Representation", resourceCulture);
            }
        }
        
        internal static string PathExists_Options1 {
            get {
                return ResourceManager.GetString("PathExists_Options1", resourceCulture);
            }
        }
        
        internal static string PathExists_Options1_Description {
            get {
                return ResourceManager.GetString("PathExists_Options1_Description", resourceCulture);
            }
        }
        
        internal static string PathExists_Options1_Representation {
            get {
                return ResourceManager.GetString("PathExists_Options1_Representation", resourceCulture);
            }
        }
        
        internal static string PathExists_ScreenName {
            get {
                return ResourceManager.GetString("PathExists_ScreenName", resourceCulture);
            }
        }
        
        internal static string RenameDirectory_Description {
            get {
                return ResourceManager.GetString("RenameDirectory_Description", resourceCulture);
            }
        }
        
        internal static string RenameDirectory_Representation {
            get {
                return ResourceManager.GetString("RenameDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string RenameDirectory_ScreenName {
            get {
                return ResourceManager.GetString("RenameDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string RenameFile_Description {
            get {
                return ResourceManager.GetString("RenameFile_Description", resourceCulture);
            }
        }
        
        internal static string RenameFile_Representation {
            get {
                return ResourceManager.GetString("RenameFile_Representation", resourceCulture);
            }
        }
        
        internal static string RenameFile_ScreenName {
            get {
                return ResourceManager.GetString("RenameFile_ScreenName", resourceCulture);
            }
        }
        
        internal static string ServerDirectoryPath_Description {
            get {
                return ResourceManager.GetString("ServerDirectoryPath_Description", resourceCulture);
            }
        }
        
        internal static string ServerDirectoryPath_ScreenName {
            get {
                return ResourceManager.GetString("ServerDirectoryPath_ScreenName", resourceCulture);
            }
        }
        
        internal static string ServerFilePath_Description {
            get {
                return ResourceManager.GetString("ServerFilePath_Description", resourceCulture);
            }
        }
        
        internal static string ServerFilePath_ScreenName {
            get {
                return ResourceManager.GetString("ServerFilePath_ScreenName", resourceCulture);
            }
        }
        
        internal static string ServerNewParentDirectoryPath_Description {
            get {
                return ResourceManager.GetString("ServerNewParentDirectoryPath_Description", resourceCulture);
            }
        }
        
        internal static string ServerNewParentDirectoryPath_ScreenName {
            get {
                return ResourceManager.GetString("ServerNewParentDirectoryPath_ScreenName", resourceCulture);
            }
        }
        
        internal static string ServerParentDirectoryPath_Description {
            get {
                return ResourceManager.GetString("ServerParentDirectoryPath_Description", resourceCulture);
            }
        }
        
        internal static string ServerParentDirectoryPath_ScreenName {
            get {
                return ResourceManager.GetString("ServerParentDirectoryPath_ScreenName", resourceCulture);
            }
        }
        
        internal static string ShouldCreateLocalDirectory_Description {
            get {
                return ResourceManager.GetString("ShouldCreateLocalDirectory_Description", resourceCulture);
            }
        }
        
        internal static string ShouldCreateLocalDirectory_ScreenName {
            get {
                return ResourceManager.GetString("ShouldCreateLocalDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string ShouldCreateServerDirectory_Description {
            get {
                return ResourceManager.GetString("ShouldCreateServerDirectory_Description", resourceCulture);
            }
        }
        
        internal static string ShouldCreateServerDirectory_ScreenName {
            get {
                return ResourceManager.GetString("ShouldCreateServerDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string ShouldReconnect_Description {
            get {
                return ResourceManager.GetString("ShouldReconnect_Description", resourceCulture);
            }
        }
        
        internal static string ShouldReconnect_ScreenName {
            get {
                return ResourceManager.GetString("ShouldReconnect_ScreenName", resourceCulture);
            }
        }
        
        internal static string UploadDirectory_Description {
            get {
                return ResourceManager.GetString("UploadDirectory_Description", resourceCulture);
            }
        }
        
        internal static string UploadDirectory_Representation {
            get {
                return ResourceManager.GetString("UploadDirectory_Representation", resourceCulture);
            }
        }
        
        internal static string UploadDirectory_ScreenName {
            get {
                return ResourceManager.GetString("UploadDirectory_ScreenName", resourceCulture);
            }
        }
        
        internal static string UploadFile_Description {
            get {
                return ResourceManager.GetString("UploadFile_Description", resourceCulture);
            }
        }
        
        internal static string UploadFile_Representation {
            get {
                return ResourceManager.GetString("UploadFile_Representation", resourceCulture);
            }
        }
        
        internal static string UploadFile_ScreenName {
            get {
                return ResourceManager.GetString("UploadFile_ScreenName", resourceCulture);
            }
        }
        
        internal static string UserName_Description {
            get {
                return ResourceManager.GetString("UserName_Description", resourceCulture);
            }
        }
        
        internal static string UserName_ScreenName {
            get {
                return ResourceManager.GetString("UserName_ScreenName", resourceCulture);
            }
        }
    }
}
