using System;
using EvroNo.Common.Model;

namespace EvroNo.Client.Helpers
{
    public static class DocumentInformationExtensions
    {
        /// <summary>
        /// Gives the document a new id, and its tag values and permissions with it.
        /// </summary>
        public static void ChangeId(this DocumentInformation information, Guid documentId)
        {
            information.Document.DocumentId = documentId;
            foreach (var metadata in information.Metadata)
                metadata.DocumentId = documentId;
            foreach (var permission in information.Permissions)
                permission.DocumentId = documentId;
        }
    }
}
