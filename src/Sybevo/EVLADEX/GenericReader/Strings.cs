/*
 * Holds compile-time constants for the client: feature switches and the fixed English labels and
 * messages used in menus, dialogs and forms. Nothing is computed, and the class exists only to
 * hold these values.
 */
using System;


namespace Sybevo.EVLADEX.GenericReader {
    public class Strings {
        /// <summary>
        /// Feature switches. As const values they are folded into the code that reads them, so
        /// changing one means rebuilding that code.
        /// </summary>
        public const bool FULLSCREEN_RESET = false;
        public const bool NO_PAUSEAPP = false;
        public const bool HAS_SOUND = true;
        public const bool SECURE = true;
        public const bool SMS_WAKEUP = false;
        public const bool ADDRESS_BOOK = true;
        public const bool CACHE = true;


        /// <summary>
        /// Soft key and button labels.
        /// </summary>
        public const string BACK_MENU = "Back";
        public const string SELECT    = "Select";
        public const string MENU      = "MENU";
        public const string EXIT      = "EXIT";
        public const string BACK      = "BACK";
        public const string STOP      = "STOP";
        public const string CLOSE     = "CLOSE";
        public const string OK        = "OK";

        public const String YES      = "YES";
        public const String NO       = "NO";
        public const String SAVE     = "SAVE";
        public const String DELETE   = "DELETE";
        public const String REPLACE  = "REPLACE";
        public const String RESUME   = "RESUME";
        /// <summary>
        /// ERROR ends with a space and NO_CONNECTION begins with one; both spaces are part of the
        /// stored text.
        /// </summary>
        public const String ERROR    = "ERROR ";

        
        
        /// <summary>
        /// Dialog texts for connection and session errors. Some name the YES, NO, EXIT and OK
        /// choices, so their wording has to match the labels above.
        /// </summary>
        public const String CRITICAL_ERROR = "Application could not recover: ";
        public const String TIMEOUT_ERROR  = "Request Timeout. Do you want to try to resume?  Pressing NO will Exit.";
        public const String RESUME_ERROR   = "Could not resume current session. Restarting application. Press EXIT to quit.";
        public const String RESUMING       = "Resuming connection. Please Wait. Press EXIT to quit the application." ;
        public const String NO_CONNECTION  = " Try to resume?  NO will exit application.";
        public const String THREE_ERRORS   = "No connection currently available.  Please try again later.";
        public const String VIDEO_RESUME_ERROR = "No connection currently available. Please try again later. Press OK to exit.";
        
        public const string INFO_FORM   = "INFO";
        public const string CREDIT_FORM   = "CREDIT";
        /// <summary>
        /// Field captions for the info form, each ending with a colon before the value.
        /// </summary>
        public const string CLIENT_VERSION       = "CLIENT VERSION:";
        public const string SERVER_URL          = "SERVER URL:";
        public const string PROTOCOL_VERSION    = "PROTOCOL VERSION:";
        public const string APP_NAME            = "APPLICATION NAME:";
        public const string APP_VERSION         = "APPLICATION VERSION:";
        public const string HANDSET_MODEL       = "HANDSET MODEL:";
        public const string DELIVERY_ID         = "DELIVERY ID:";
        public const string HANDSET_PHONENUMBER = "PHONE NUMBER:";
        public const string INPUT_TEXT          = "Input Text:";


        public const string HOM_EXIT0 = "(c) 2008 Northwind";
        public const string HOM_EXIT  = "Software Ltd.";
        
        /// <summary>
        /// Bookmark menu items, prompts and messages.
        /// </summary>
        public const string GET_BOOKMARK  = "Get Bookmark";
        public const string ADD_BOOKMARK  = "Add Bookmark";
        
        public const string NAME_BOOKMARK = "Name:";
        public const string CHOOSE_BOOKMARK = "Please Choose a Bookmark:";
        public const string NO_BOOKMARK   = "No Bookmarks";
        public const string CONFIRMDELETE = "Are you sure you want to permanently delete this bookmark?";
        public const string LOAD_FAILED    = "Could not load selected bookmark.  Please try again later.";        
        public const string NO_BOOKMARKING = "Sorry, bookmarking is not supported on this handset.";
        
        /// <summary>
        /// Status labels shown while media loads or buffers.
        /// </summary>
        public const string MEDIA_LOADING   = "Loading";
        public const string MEDIA_BUFFERING = "Buffering";

        public Strings() {}
    }
}
