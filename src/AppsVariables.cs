using System.Collections.Generic;

namespace ObsaTra
{
    /// <summary>
    /// Values shared by the window, the dialogs and the licence client.
    /// </summary>
    public static class AppsVariables
    {
        /// <summary>
        /// Also names the auto-save folder under AppData.
        /// </summary>
        public static string App_Name = "ObsaTra";
        public static int App_Id = 1;
        public static string App_Code = "OBSATRA";
        /// <summary>
        /// The assembly revision, set in Window_Loaded and sent with the licence request.
        /// </summary>
        public static int App_Revision = 0;
        public static string ApiBase = "api/";
        public static string Update_Message = "";
        public static string Custom_Message = "";
        public static string SavedFileName = "";
        /// <summary>
        /// 1 when the last licence call failed or the licence is not registered, else 0.
        /// </summary>
        public static int ErrorState = 0;
        public static int OnUserPanel = 0;
        public static string UserDashboardUrl = "https://www.wordcounter.example/account/";
        /// <summary>
        /// Extensions that "Skip Unsupported Files" leaves out, filled by LoadRestrictedFormats.
        /// </summary>
        public static List<string> lstRestricted = new List<string>();
    }
}
