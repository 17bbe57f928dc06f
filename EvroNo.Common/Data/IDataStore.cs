using System.Data.Common;
using System.Data.SqlClient;
using System.Linq.Expressions;

using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface describes the repositories now available.
    /// </summary>
    public interface IDataStore
    {
        /// <summary>
        /// Uses the factory to try to get the type of database we are connected to.
        /// </summary>
        /// <returns>A provider factory to work with our database.</returns>
        DbProviderFactory GetProviderFactory();

        /// <summary>
        /// Uses the factory to try to get the connection string we may be using.
        /// </summary>
        /// <returns>The connection string</returns>
        string GetConnectionString();

        /// <summary>
        /// Gets the cabinets repository.
        /// </summary>
        /// <value>The cabinets repository.</value>
        ICabinetRepository Cabinets { get; }

        /// <summary>
        /// Gets the cabinet statistics repository.
        /// </summary>
        /// <value>The cabinet statistics repository.</value>
        ICabinetStatisticRepository CabinetStatistics { get; }

        /// <summary>
        /// Gets the documents repository.
        /// </summary>
        /// <value>The documents repository.</value>
        IDocumentRepository Documents { get; }

        /// <summary>
        /// Gets the document metadata repository.
        /// </summary>
        /// <value>The document metadata repository.</value>
        IDocumentMetadataRepository DocumentMetadata { get; }

        /// <summary>
        /// Gets the document permissions repository.
        /// </summary>
        /// <value>The document permissions repository.</value>
        IDocumentPermissionRepository DocumentPermissions { get; }

        /// <summary>
        /// Gets the groups repository.
        /// </summary>
        /// <value>The groups repository.</value>
        IGroupRepository Groups { get; }

        /// <summary>
        /// Gets the metadata field choices repository.
        /// </summary>
        /// <value>The metadata field choices repository.</value>
        IMetadataFieldChoiceRepository MetadataFieldChoices { get; }

        /// <summary>
        /// Gets the metadata fields repository.
        /// </summary>
        /// <value>The metadata fields repository.</value>
        IMetadataFieldRepository MetadataFields { get; }

        /// <summary>
        /// Gets the sequences repository.
        /// </summary>
        /// <value>The sequences repository.</value>
        ISequenceRepository Sequences { get; }

        /// <summary>
        /// Gets the sessions repository.
        /// </summary>
        /// <value>The sessions repository.</value>
        ISessionRepository Sessions { get; }

        /// <summary>
        /// Gets the users repository.
        /// </summary>
        /// <value>The users repository.</value>
        IUserRepository Users { get; }

        /// <summary>
        /// Gets the tasks repository
        /// </summary>
        /// <value>The tasks repository.</value>
        ITaskRepository Tasks { get; }

        /// <summary>
        /// Creates the context for the data we will be working with.
        /// </summary>
        void CreateContext();

        /// <summary>
        /// Destroys that context, the data is no longer needed.
        /// </summary>
        void DestroyContext();
    }
}
