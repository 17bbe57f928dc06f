namespace EvroNo.Common
{
    /// <summary>
    /// Defines the log levels that can be assigned to logging events. These enumeration
    /// values are in a specific order with "debug" having the lowest value and "error"
    /// the highest. They are used to specify a filter level when configuring log listeners.
    /// Depending on this filter level, only logging events of that level and higher will
    /// be logged.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Implementers should use the following respective guidelines when assigning level
    /// values to logging events.
    /// </para>
    /// <para>
    /// Warning: Critical information about an event that might prevent successful recovery
    /// from an error or otherwise lead to an unsatisfactory outcome.
    /// </para>
    /// <para>
    /// Info: Key information on the normal operation of the program.
    /// </para>
    /// <para>
    /// Debug: Detailed information that may help to pin down problems.
    /// </para>
    /// </remarks>
    public enum LogLevels
    {
        /// <summary>
        /// Debug has the lowest value, so a Debug filter lets every event through. Add new levels
        /// in ranked order, because the filter compares these numeric values.
        /// </summary>
        Debug,

        /// <summary>
        /// Info sits above Debug. A listener filtered at Info drops Debug events and keeps Info,
        /// Warning and Error.
        /// </summary>
        Info,

        /// <summary>
        /// Warning ranks below Error. Reordering these members would change which events a
        /// configured filter passes.
        /// </summary>
        Warning,

        /// <summary>
        /// Critical information about an event that might lead to an unsatisfactory
        /// outcome, but the program should still be able to function.
        /// </summary>
        Error,

        /// <summary>
        /// Marks the program's own start and stop entries, which pass every filter.
        /// </summary>
        Internal
    }

    /// <summary>
    /// Defines the status of a task.
    /// </summary>
    public enum TaskOutcomes
    {
        /// <summary>
        /// The task has not been started yet
        /// </summary>
        NotStarted,

        /// <summary>
        /// The task is in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// The task has completed successfully
        /// </summary>
        Success,

        /// <summary>
        /// The task has encountered an error
        /// </summary>
        Error,

        /// <summary>
        /// The task has been cancelled
        /// </summary>
        Cancelled,

        /// <summary>
        /// The task has been aborted
        /// </summary>
        Aborted
    }

    /// <summary>
    /// These are the available permissions that can be assigned to a document.
    /// </summary>
    [System.Flags]
    public enum DocumentFlags
    {
        /// <summary>
        /// Indicates that a document can be read (viewed)
        /// </summary>
        Read = 1,

        /// <summary>
        /// Indicates that a document can be modified
        /// </summary>
        Write = 2,

        /// <summary>
        /// Indicates that a document can be deleted
        /// </summary>
        Delete = 4
    }

    /// <summary>
    /// These are task types.
    /// </summary>
    public enum TaskTypes
    {
        /// <summary>
        /// Task is used to rebuild the embedded search index
        /// </summary>
        RebuildIndex,

        /// <summary>
        /// Task is used to take a statistical snapshot of a newly added cabinet
        /// </summary>
        CountCabinetSize
    }

    /// <summary>
    /// These are the alignment options for displaying controls
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Left alignment
        /// </summary>
        Left,

        /// <summary>
        /// Center alignment
        /// </summary>
        Center,

        /// <summary>
        /// Right alignment
        /// </summary>
        Right
    }

    /// <summary>
    /// These are the buttons displayed by the the <see cref="GenericMessageBox"/>.
    /// </summary>
    public enum GenericMessageBoxButton
    {
        /// <summary>
        /// Display the OK button
        /// </summary>
        Ok,

        /// <summary>
        /// Display the OK and Cancel buttons
        /// </summary>
        OkCancel,

        /// <summary>
        /// Display the Yes and No buttons
        /// </summary>
        YesNo,

        /// <summary>
        /// Display the Yes, No and Cancel buttons
        /// </summary>
        YesNoCancel
    }

    /// <summary>
    /// These are the results returned by the <see cref="GenericMessageBox"/>.
    /// </summary>
    public enum GenericMessageBoxResult
    {
        /// <summary>
        /// The user clicked the OK button.
        /// </summary>
        Ok,

        /// <summary>
        /// The user clicked the Cancel button.
        /// </summary>
        Cancel,

        /// <summary>
        /// The user clicked the Yes button.
        /// </summary>
        Yes,

        /// <summary>
        /// The user clicked the No button.
        /// </summary>
        No
    }

    /// <summary>
    /// These are the icons that are displayed by the <see cref="GenericMessageBox"/>.
    /// </summary>
    public enum GenericMessageBoxIcon
    {
        /// <summary>
        /// Display the "information" icon
        /// </summary>
        Information,

        /// <summary>
        /// Display the "warning" icon
        /// </summary>
        Warning,

        /// <summary>
        /// Display the "error" icon
        /// </summary>
        Error
    }

    /// <summary>
    /// These are the places that automatic updating will occur if there have
    /// been changes to the database since the last time an update was performed.
    /// </summary>
    public enum TimelyProcesses
    {
        /// <summary>
        /// Update occurs during document upload.
        /// </summary>
        DocumentUpload,

        /// <summary>
        /// Update occurs during document download.
        /// </summary>
        DocumentDownload
    }

    /// <summary>
    /// These are the different kinds of database updates that can be applied
    /// to a client.
    /// </summary>
    [System.Flags]
    public enum DataSets
    {
        /// <summary>
        /// Indicates changes to the Users table or related tables for the
        /// currently logged in user only.
        /// </summary>
        User = 1,

        /// <summary>
        /// Indicates changes to the Users table or related tables for all
        /// users.
        /// </summary>
        Users = 2,

        /// <summary>
        /// Indicates changes to the Groups table.
        /// </summary>
        Groups = 4,

        /// <summary>
        /// Indicates changes to the Cabinets table.
        /// </summary>
        Cabinets = 8,

        /// <summary>
        /// Indicates changes to the MetadataFields table or related tables.
        /// </summary>
        MetadataFields = 16 + 4 + 2,

        /// <summary>
        /// Indicates changes to the MetadataFieldChoices table.
        /// </summary>
        MetadataFieldChoices = 32,

        /// <summary>
        /// Indicates changes to the Documents table.
        /// </summary>
        Documents = 64,

        /// <summary>
        /// All sets.
        /// </summary>
        All = 255
    }
}
