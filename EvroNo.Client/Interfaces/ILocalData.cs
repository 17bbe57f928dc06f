using System;
using System.Collections.Generic;

namespace EvroNo.Client.Interfaces
{
    /// <summary>
    /// The settings kept on this machine for the current user; Load and Save return false when
    /// the file can not be read or written.
    /// </summary>
    public interface ILocalData
    {
        string WorkingFolder { get; set; }
        string LastServer { get; set; }
        string LastLoginId { get; set; }
        List<string> KnownLoginIds { get; }
        List<string> KnownServers { get; }
        double MainWindowTop { get; set; }
        double MainWindowLeft { get; set; }
        double MainWindowWidth { get; set; }
        double MainWindowHeight { get; set; }
        bool MainWindowMaximized { get; set; }
        double NavigationBarWidth { get; set; }
        Guid LastSessionId { get; set; }
        List<string> BatchImportFiles { get; set; }

        bool Load();
        bool Save();
    }
}
