/*
 * Gathers the client's fixed values: timing and retry numbers, names for a generated search row
 * type, GUID keys, login defaults, separators and command names. LocalData uses DefaultLastLoginId
 * and DefaultLastServer as its fallbacks, and MenuHelper.CreateMenu uses the command strings as
 * keys into its command dictionary.
 */
using System;
using EvroNo.Client.Services;
using EvroNo.Client.Helpers;
using EvroNo.Client.ViewModels;
using EvroNo.Common;

namespace EvroNo.Client
{
    public class Constants
    {
        public const int BackgroundTasksSleep = 500;
        public const int TaskProgressInterval = 1000;
        public const int MaxLoginAttempts = 3;

        public const string SearchResultRowAssemblyName = "TempAssembly";
        public const string SearchResultRowModuleName = "TempModule";
        public const string SearchResultRowTypeName = "SearchResultRow";

        /// <summary>
        /// Guid has no compile-time constant form, so these keys are static readonly fields,
        /// created when the class is first used.
        /// </summary>
        public static readonly Guid KeyUsers = new Guid("{C16674BF-8D87-4852-8490-E1F9853BCD88}");
        public static readonly Guid KeyGroups = new Guid("{0E0E3498-CB39-4B7B-B9D4-28FB10546BE2}");
        public static readonly Guid KeyCabinets = new Guid("{F612125E-06B1-48B4-A8F5-A7B7B824AA1F}");
        public static readonly Guid KeyTags = new Guid("{20C561D4-EA4A-45CF-9FAB-1B34C6221A83}");
        public static readonly Guid KeyServer = new Guid("{42749406-5BE1-4082-B9C1-60C5C42FCA37}");
        public static readonly Guid KeyPassword = new Guid("{D548A647-F1C7-4905-AEAA-AD6BF7C8EDAC}");
        public static readonly Guid KeyColumns = new Guid("{679FBDED-58CA-47F7-9DCE-1B55BF6FB7F1}");
        public static readonly Guid KeyPreferences = new Guid("{E5726BD4-27D4-4716-8C55-B062AD34D079}");

        public const string TagSeparator = ",";
        public const string DefaultLastLoginId = "Admin";
        public const string DefaultLastServer = "Localhost";

        /// <summary>
        /// Any command name that CreateMenu uses must be a key in the dictionary passed to it, or
        /// the lookup throws KeyNotFoundException.
        /// </summary>
        public const string CommandRestore = "Restore";
        public const string CommandExit = "Exit";
        public const string CommandCopy = "Copy";
        public const string CommandPaste = "Paste";
        public const string CommandShowAboutDialog = "ShowAboutDialog";
        public const string CommandShowPage = "ShowPage";
        public const string CommandOpenFile = "OpenFile";
        public const string CommandPerformSearch = "PerformSearch";

        public const string BreadcrumbSeparator = ">";
    }
}
