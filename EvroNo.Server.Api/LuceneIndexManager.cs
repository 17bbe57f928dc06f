/*
 * Keeps a Lucene.Net 4.8 full-text index of documents in a folder and searches it with per-user
 * read filtering. Each method opens the folder itself and disposes its writer or reader in
 * finally, so no index handle is kept between calls. Every method except PerformSearch logs errors
 * when a logger is present and reports failure as false, while PerformSearch rethrows.
 * InsertDocuments writes one Lucene document per document, with separate fields, a combined
 * Content field and a ReadPermissions field. PerformSearch parses queries against Content and, for
 * non-administrators, ANDs in a clause over OwnerId and ReadPermissions, returning the stored
 * DocumentId values. UpdateDocuments is DeleteDocuments followed by InsertDocuments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using LuceneDocument = Lucene.Net.Documents.Document;

using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Version = Lucene.Net.Util.LuceneVersion;
using Directory = Lucene.Net.Store.Directory;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using Document = EvroNo.Common.Model.Document;

namespace EvroNo.Server.Api {
    public class LuceneIndexManager : IIndexManager {
        private readonly ILogger _logger;
        /// <summary>
        /// One analyzer is used both for writing documents and for parsing queries, so query terms
        /// are tokenized the same way as the indexed text.
        /// </summary>
        private readonly ClassicAnalyzer _analyzer;

        public LuceneIndexManager() {
            _analyzer = new ClassicAnalyzer(Version.LUCENE_48);
            Path.Combine(Helper.GetProductFolder(), Constants.IndexFolder);
        }

        /// <summary>
        /// The logger is optional; every log call checks for null first.
        /// </summary>
        public LuceneIndexManager(ILogger logger)
            : this() {
            _logger = logger;
        }

        /// <summary>
        /// True only when the folder holds a committed index.
        /// </summary>
        public bool IndexExists(string folder) {
            var directory = FSDirectory.Open(new DirectoryInfo(folder));
            return DirectoryReader.IndexExists(directory);
        }

        /// <summary>
        /// Returns false, after logging, if the folder cannot be opened or the writer cannot be
        /// created.
        /// </summary>
        public bool CreateIndex(string folder) {
            var successful = true;

            IndexWriter writer = null;
            try {
                var directory = FSDirectory.Open(new DirectoryInfo(folder));
                // OpenMode.CREATE replaces any index already in the folder. Closing the writer
                // commits an empty index, so IndexExists reports true afterwards.
                writer = new IndexWriter(directory, new IndexWriterConfig(Version.LUCENE_48, _analyzer) { OpenMode = OpenMode.CREATE });

                if (_logger != null)
                    _logger.Log(string.Format("Created index ({0})", folder));
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Failed to create index ({0}): {1}", folder, ex.Message));

                successful = false;
            }
            finally {
                if (writer != null)
                    writer.Dispose();
            }

            return successful;
        }

        /// <summary>
        /// Deletes only the files directly inside the folder, in parallel, and leaves subfolders
        /// and the folder itself. If any delete fails, Parallel.ForEach throws an
        /// AggregateException, which is caught and turned into false. Files already deleted by then
        /// stay deleted.
        /// </summary>
        public bool DeleteIndex(string folder) {
            try {
                var info = new DirectoryInfo(folder);
                Parallel.ForEach(info.GetFiles(), file => file.Delete());
                return true;
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Failed to delete index ({0}): {1}", folder, ex.Message));

                return false;
            }
        }

        /// <summary>
        /// ForceMerge(1) merges every segment into one, and the merged index is committed when the
        /// writer is disposed in finally.
        /// </summary>
        public bool OptimizeIndex(string folder) {
            var successful = false;

            IndexWriter writer = null;
            try {
                var directory = FSDirectory.Open(new DirectoryInfo(folder));
                // OpenMode.APPEND needs an existing index. If there is none, the constructor
                // throws and the method returns false.
                writer = new IndexWriter(directory, new IndexWriterConfig(Version.LUCENE_48, _analyzer) { OpenMode = OpenMode.APPEND });
                writer.ForceMerge(1);

                successful = true;
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Error optimizing index ({0}): {1}", folder, ex.Message), LogLevels.Error);
            }
            finally {
                if (writer != null)
                    writer.Dispose();
            }

            return successful;
        }

        /// <summary>
        /// CREATE_OR_APPEND creates the index if none exists. Existing entries with the same
        /// DocumentId are not removed, so replacing a document goes through UpdateDocuments.
        /// </summary>
        public bool InsertDocuments(string folder, IEnumerable<Document> documents, IEnumerable<MetadataField> metadataFields) {
            var insertCount = 0;
            var metadataCount = 0;
            var successful = false;

            IndexWriter writer = null;
            try {
                var directory = FSDirectory.Open(new DirectoryInfo(folder));
                writer = new IndexWriter(directory, new IndexWriterConfig(Version.LUCENE_48, _analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND });

                foreach (var document in documents) {
                    insertCount++;

                    // DocumentId is the only stored field; every other field is indexed but not
                    // stored. Being not analyzed, DocumentId stays a single exact term, which
                    // DeleteDocuments matches with a Term and PerformSearch reads back with Get.
                    var doc = new LuceneDocument();
                    var fullContents = new StringBuilder();

                    // Store each field individually so we can distinguish different types of search
                    doc.Add(new Field("DocumentId", document.DocumentId.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED, Field.TermVector.YES));

                    doc.Add(new Field("Title", document.Title, Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.Title + " ");

                    doc.Add(new Field("OwnerId", document.OwnerId.ToString(), Field.Store.NO, Field.Index.NOT_ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.OwnerId + " ");

                    doc.Add(new Field("OriginalFileName", document.OriginalFileName, Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.OriginalFileName + " ");

                    doc.Add(new Field("ServerFileName", document.ServerFileName, Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.ServerFileName + " ");

                    // Dates use Constants.IndexDateFormat, the same format as date metadata values
                    // below, so a date search matches both.
                    doc.Add(new Field("DateModified", document.DateModified.ToString(Constants.IndexDateFormat), Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.DateModified.ToString(Constants.IndexDateFormat) + " ");

                    doc.Add(new Field("DateAccessed", document.DateAccessed.ToString(Constants.IndexDateFormat), Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.DateAccessed.ToString(Constants.IndexDateFormat) + " ");

                    doc.Add(new Field("DateCreated", document.DateCreated.ToString(Constants.IndexDateFormat), Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.DateCreated.ToString(Constants.IndexDateFormat) + " ");

                    doc.Add(new Field("DateUploaded", document.DateUploaded.ToString(Constants.IndexDateFormat), Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    fullContents.Append(document.DateUploaded.ToString(Constants.IndexDateFormat) + " ");

                    // Only metadata whose MetadataFieldId appears in metadataFields is indexed;
                    // other ids are skipped. The first non-null value among string, date, integer
                    // and float wins. A true boolean indexes the field's name with whitespace
                    // removed, so "Paid In Full" becomes "PaidInFull", and a false boolean indexes
                    // an empty string.
                    if (document.Metadata != null) {
                        foreach (var metadata in document.Metadata) {
                            var lookupId = metadata.MetadataFieldId;
                            var field = metadataFields.FirstOrDefault(mf => mf.MetadataFieldId == lookupId);
                            if (field != null) {
                                metadataCount++;

                                var value = string.Empty;
                                if (metadata.StringValue != null)
                                    value = string.Join(" ", Helper.SplitMetadataValues(metadata.StringValue));
                                else if (metadata.DateTimeValue != null)
                                    value = metadata.DateTimeValue.Value.ToString(Constants.IndexDateFormat);
                                else if (metadata.IntegerValue != null)
                                    value = (metadata.IntegerValue.Value).ToString();
                                else if (metadata.FloatValue != null)
                                    value = (metadata.FloatValue.Value).ToString();
                                else if (metadata.BooleanValue != null && (metadata.BooleanValue.Value))
                                    value = Helper.RemoveWhitespace(field.MetadataFieldName);

                                // Two values for the same field name are merged into one field,
                                // with the newer value first: "red" and then "blue" ends as "blue
                                // red".
                                var existingField = doc.GetField(field.MetadataFieldName);
                                if (existingField != null) {
                                    value = value + " " + existingField.GetStringValue();
                                    doc.RemoveField(field.MetadataFieldName);
                                }

                                doc.Add(new Field(field.MetadataFieldName, value, Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));

                                //Add metadata values to full contents
                                fullContents.Append(value + " ");
                            }
                        }
                    }

                    //Read Permissions
                    //Field (OwnerId) + Group Admin + Users/Groups w/ read permissions
                    var readPermissions = document.OwnerId + " " + Group.AdministratorsGroup.GroupId + " ";
                    // The owner and the Administrators group are always readers. Each permission
                    // with Read set adds its UserId, or its GroupId if the UserId is empty, and
                    // permissions with both empty add nothing. This gives a space-separated list
                    // such as "U A G1 ".
                    if (document.Permissions != null) {
                        foreach (var permission in document.Permissions.Where(permission => permission.Read)) {
                            if (permission.UserId != Guid.Empty)
                                readPermissions += permission.UserId + " ";
                            else if (permission.GroupId != Guid.Empty)
                                readPermissions += permission.GroupId + " ";
                        }
                    }
                    doc.Add(new Field("ReadPermissions", readPermissions, Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));
                    // Content collects every value above, each followed by a space. It is the
                    // default field for the query parser in PerformSearch, so unqualified search
                    // terms match any of them.
                    doc.Add(new Field("Content", fullContents.ToString(), Field.Store.NO, Field.Index.ANALYZED, Field.TermVector.YES));

                    writer.AddDocument(doc);
                    if (_logger != null) {
                        // Logs progress at every hundredth document, for example at 100 and 200.
                        if ((insertCount % 100) == 0)
                            _logger.Log("Inserted {0} documents + {1} metadata into index ({2}).", insertCount.ToString(), metadataCount.ToString(), folder);
                    }
                }

                if (_logger != null)
                    _logger.Log("Inserted {0} documents + {1} metadata into index ({2}).", insertCount.ToString(), metadataCount.ToString(), folder);

                // Set only after the whole loop finishes. Documents added before an exception are
                // still committed when the writer is disposed, but the method returns false.
                successful = true;
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Error inserting document into index ({0}): {1}", folder, ex.Message), LogLevels.Error);
            }
            finally {
                if (writer != null)
                    writer.Dispose();
            }

            return successful;
        }

        /// <summary>
        /// The documents sequence is enumerated twice, once for ids and once for inserting, so it
        /// must give the same items each time. Insertion is skipped if deletion fails.
        /// </summary>
        public bool UpdateDocuments(string folder, IEnumerable<Document> documents, IEnumerable<MetadataField> metadataFields) {
            return DeleteDocuments(folder, documents.Select(d => d.DocumentId)) && InsertDocuments(folder, documents, metadataFields);
        }

        /// <summary>
        /// When no index exists there is nothing to delete, and the method still returns true.
        /// </summary>
        public bool DeleteDocuments(string folder, IEnumerable<Guid> documentIds) {
            var successful = false;

            IndexWriter writer = null;
            try {
                if (IndexExists(folder)) {
                    var directory = FSDirectory.Open(new DirectoryInfo(folder));
                    // The deletions are committed when the writer closes in finally.
                    writer = new IndexWriter(directory, new IndexWriterConfig(Version.LUCENE_48, _analyzer) { OpenMode = OpenMode.APPEND });

                    foreach (var documentId in documentIds)
                        writer.DeleteDocuments(new Term("DocumentId", documentId.ToString()));
                }

                successful = true;
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Error updating index ({0}): {1}", folder, ex.Message), LogLevels.Error);
            }
            finally {
                if (writer != null)
                    writer.Dispose();
            }

            return successful;
        }

        /// <summary>
        /// A Guid.Empty userId, or a groupIds containing the Administrators group, searches without
        /// a permission filter.
        /// </summary>
        public Guid[] PerformSearch(string folder, Guid userId, Guid[] groupIds, string searchTerms, int maximumHits, out int totalHits) {
            var foundDocumentIds = new List<Guid>();
            IndexSearcher searcher = null;
            try {
                // Create query by parsing supplied search terms
                if (searchTerms == null)
                    searchTerms = string.Empty;

                var parser = new QueryParser(Version.LUCENE_48, "Content", _analyzer);
                Query query = null;

                // Get user permissions
                if (userId != Guid.Empty) {
                    if (!groupIds.Any(g => g == Group.AdministratorsGroup.GroupId)) {
                        // For user U in groups G1 and G2 this builds "OwnerId:U OR
                        // ReadPermissions:U OR ReadPermissions:G1 OR ReadPermissions:G2". If the
                        // terms already restrict to OwnerId:U, the OwnerId clause is dropped.
                        var permissions = (searchTerms.Contains("OwnerId:" + userId))
                            ? "ReadPermissions:" + userId
                            : string.Format("OwnerId:{0} OR ReadPermissions:{0}", userId);

                        permissions = groupIds.Aggregate(permissions, (current, groupId) => current + string.Format(" OR ReadPermissions:{0}", groupId));

                        // The user's terms and the permission filter must both match
                        var filteredQuery = new BooleanQuery();
                        // With blank terms only the permission clause is added, so a
                        // non-administrator gets every document they may read.
                        if (searchTerms.Trim().Length > 0)
                            filteredQuery.Add(parser.Parse(searchTerms), Occur.MUST);
                        filteredQuery.Add(parser.Parse(permissions), Occur.MUST);
                        query = filteredQuery;
                    }
                }

                var directory = FSDirectory.Open(new DirectoryInfo(folder));
                if (query == null)
                    query = parser.Parse(searchTerms);
                // A new reader is opened for each search and disposed in finally through
                // searcher.IndexReader.
                searcher = new IndexSearcher(DirectoryReader.Open(directory)); //read only

                // TotalHits counts every match and can exceed maximumHits, while ScoreDocs holds
                // at most maximumHits. With 250 matches and maximumHits 100, totalHits is 250 and
                // 100 ids are returned.
                var topDocs = searcher.Search(query, null, maximumHits);
                totalHits = topDocs.TotalHits;

                for (var i = 0; i < totalHits && i < maximumHits; i++) {
                    var document = searcher.Doc(topDocs.ScoreDocs[i].Doc);
                    var documentId = new Guid(document.Get("DocumentId"));

                    foundDocumentIds.Add(documentId);
                }
            }
            catch (Exception ex) {
                if (_logger != null)
                    _logger.Log(string.Format("Search failed on index ({0}): {1}", folder, ex.Message));

                // Unlike the other methods, a failed search propagates to the caller after
                // logging.
                throw;
            }
            finally {
                if (searcher != null)
                    searcher.IndexReader.Dispose();
            }

            // Ids come back in score order, best match first.
            return foundDocumentIds.ToArray();
        }
    }
}
