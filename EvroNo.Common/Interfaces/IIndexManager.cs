/*
 * Manages search indexes, each addressed by a folder path, covering creation, deletion,
 * optimizing, inserting, updating and deleting documents, and searching.
 */
using System;
using System.Collections.Generic;
using EvroNo.Common.Model;

namespace EvroNo.Common.Interfaces {
    public interface IIndexManager {
        bool IndexExists(string folder);
        bool CreateIndex(string folder);
        bool DeleteIndex(string folder);
        bool OptimizeIndex(string folder);

        bool InsertDocuments(string folder, IEnumerable<Model.Document> documents, IEnumerable<MetadataField> metadataFields);
        bool UpdateDocuments(string folder, IEnumerable<Model.Document> documents, IEnumerable<MetadataField> metadataFields);
        bool DeleteDocuments(string folder, IEnumerable<Guid> documentIds);
        /// <summary>
        /// Takes the user id and group ids along with the terms and returns document ids, with
        /// totalHits handed back separately through the out parameter.
        /// </summary>
        Guid[] PerformSearch(string folder, Guid userId, Guid[] groupIds, string searchTerms, int maximumHits, out int totalHits);
    }
}
