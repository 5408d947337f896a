using System;

namespace torriRo.Common
{
    /// <summary>
    /// Application wide settings and messages; AgencyConnection is set at start from appsettings.json.
    /// </summary>
    public static class privetecConfig
    {
        /// <summary>
        /// Null until the app sets it at startup; AppTests.Db reads it, so it only works once a
        /// test's client has started the app.
        /// </summary>
        public static String AgencyConnection;

        public static String CompanyName = "torriRo";
        public static String BrowserTitleSuffix = "Agency";

        public static int ListViewRecCount = 10; //rows in one list page.
        public static int ListViewPgNavCount = 5; //page links in the list pager.
        /// <summary>
        /// SelectCountry returns at most this many rows, and JsonActionTests checks that limit.
        /// </summary>
        public static int LookupRecCount = 20; //rows in one lookup.

        public static String ExMsgRecDeleted = "The record has been deleted by another user.";
        public static String ExMsgRecChanged = "The record has been changed by another user.";
        public static String ExMsgRecSaveFailed = "Could not save the record.";
        public static String MsgEditOnceAgain = "Please open the record and edit once again.";
        public static String MsgDeleteOnceAgain = "Please open the record and delete once again.";
        public static String MsgDataNotFound = "Record not found.";
    }
}
