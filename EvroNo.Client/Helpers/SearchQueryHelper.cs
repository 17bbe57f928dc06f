/*
 * Builds ready-made SearchQuery objects for document browsing, each pairing a display title with
 * query text over the DateAccessed and OwnerId fields. Periods are written in the common
 * IndexDateFormat, either as a single date for one day or as a [start TO end] range taken from
 * Helper's week and month bounds. Every date comes from DateTime.Now at the moment of the call, so
 * a query built before midnight keeps the old day. The My Documents variants add an AND OwnerId
 * clause for the given user, and titles join scope and period with the client's
 * BreadcrumbSeparator.
 */
using System;
using EvroNo.Client.General;
using EvroNo.Common;

namespace EvroNo.Client.Helpers
{
    using Constants = EvroNo.Common.Constants;

    public class SearchQueryHelper
    {
        /// <summary>
        /// The query text is empty, so no field clause narrows the search; the title has no period
        /// part and so no separator.
        /// </summary>
        public static SearchQuery AllDocumentsQuery()
        {
            return new SearchQuery { Title = "All Documents", QueryText = String.Empty };
        }

        public static SearchQuery AllDocumentsTodayQuery()
        {
            // A single date in IndexDateFormat matches only documents accessed on that calendar
            // day. The BreadcrumbSeparator in the title separates the scope from the period.
            return new SearchQuery { Title = String.Format("All Documents {0} Today", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:{0}", DateTime.Now.ToString(Constants.IndexDateFormat)) };
        }

        /// <summary>
        /// AddDays handles month and year rollover, e.g. a call on March 1 formats the last day of
        /// February.
        /// </summary>
        public static SearchQuery AllDocumentsYesterdayQuery()
        {
            return new SearchQuery { Title = String.Format("All Documents {0} Yesterday", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:{0}", DateTime.Now.AddDays(-1).ToString(Constants.IndexDateFormat)) };
        }

        /// <summary>
        /// The range ends are the bounds Helper returns for the week that contains today, formatted
        /// the same way as the single-day dates.
        /// </summary>
        public static SearchQuery AllDocumentsThisWeekQuery()
        {
            return new SearchQuery { Title = String.Format("All Documents {0} This Week", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}]", Helper.WeekStart(DateTime.Now).ToString(Constants.IndexDateFormat), Helper.WeekEnd(DateTime.Now).ToString(Constants.IndexDateFormat)) };
        }

        /// <summary>
        /// Going back seven days lands in the previous week whatever weekday today is, so WeekStart
        /// and WeekEnd of that date give last week's bounds.
        /// </summary>
        public static SearchQuery AllDocumentsLastWeekQuery()
        {
            return new SearchQuery { Title = String.Format("All Documents {0} Last Week", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}]", Helper.WeekStart(DateTime.Now.AddDays(-7)).ToString(Constants.IndexDateFormat), Helper.WeekEnd(DateTime.Now.AddDays(-7)).ToString(Constants.IndexDateFormat)) };
        }

        public static SearchQuery AllDocumentsThisMonthQuery()
        {
            return new SearchQuery { Title = String.Format("All Documents {0} This Month", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}]", Helper.MonthStart(DateTime.Now).ToString(Constants.IndexDateFormat), Helper.MonthEnd(DateTime.Now).ToString(Constants.IndexDateFormat)) };
        }

        /// <summary>
        /// AddMonths(-1) clamps the day to the shorter month, e.g. March 31 becomes February 28 or
        /// 29, so the date stays inside the previous month before its bounds are taken.
        /// </summary>
        public static SearchQuery AllDocumentsLastMonthQuery()
        {
            return new SearchQuery { Title = String.Format("All Documents {0} Last Month", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}]", Helper.MonthStart(DateTime.Now.AddMonths(-1)).ToString(Constants.IndexDateFormat), Helper.MonthEnd(DateTime.Now.AddMonths(-1)).ToString(Constants.IndexDateFormat)) };
        }

        /// <summary>
        /// A Guid passed to String.Format uses its default hyphenated form without braces as the
        /// OwnerId term.
        /// </summary>
        public static SearchQuery MyDocumentsQuery(Guid userId)
        {
            return new SearchQuery { Title = "My Documents", QueryText = String.Format("OwnerId:{0}", userId) };
        }

        /// <summary>
        /// This is the all-documents date clause joined by AND to the owner clause, so a document
        /// must match both.
        /// </summary>
        public static SearchQuery MyDocumentsTodayQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} Today", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:{0} AND OwnerId:{1}", DateTime.Now.ToString(Constants.IndexDateFormat), userId) };
        }

        public static SearchQuery MyDocumentsYesterdayQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} Yesterday", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:{0} AND OwnerId:{1}", DateTime.Now.AddDays(-1).ToString(Constants.IndexDateFormat), userId) };
        }

        public static SearchQuery MyDocumentsThisWeekQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} This Week", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}] AND OwnerId:{2}", Helper.WeekStart(DateTime.Now).ToString(Constants.IndexDateFormat), Helper.WeekEnd(DateTime.Now).ToString(Constants.IndexDateFormat), userId) };
        }

        /// <summary>
        /// This uses the same seven-day step back as the all-documents last-week query, with the
        /// owner clause appended as the third format argument.
        /// </summary>
        public static SearchQuery MyDocumentsLastWeekQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} Last Week", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}] AND OwnerId:{2}", Helper.WeekStart(DateTime.Now.AddDays(-7)).ToString(Constants.IndexDateFormat), Helper.WeekEnd(DateTime.Now.AddDays(-7)).ToString(Constants.IndexDateFormat), userId) };
        }

        public static SearchQuery MyDocumentsThisMonthQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} This Month", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}] AND OwnerId:{2}", Helper.MonthStart(DateTime.Now).ToString(Constants.IndexDateFormat), Helper.MonthEnd(DateTime.Now).ToString(Constants.IndexDateFormat), userId) };
        }

        /// <summary>
        /// Last month's bounds come from the clamped AddMonths(-1) date, as in the all-documents
        /// version, and the owner id is appended last.
        /// </summary>
        public static SearchQuery MyDocumentsLastMonthQuery(Guid userId)
        {
            return new SearchQuery { Title = String.Format("My Documents {0} Last Month", EvroNo.Client.Constants.BreadcrumbSeparator), QueryText = String.Format("DateAccessed:[{0} TO {1}] AND OwnerId:{2}", Helper.MonthStart(DateTime.Now.AddMonths(-1)).ToString(Constants.IndexDateFormat), Helper.MonthEnd(DateTime.Now.AddMonths(-1)).ToString(Constants.IndexDateFormat), userId) };
        }
    }
}
