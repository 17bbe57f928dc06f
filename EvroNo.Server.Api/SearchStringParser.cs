/*
 * Turns a free-text search string into a flat array of search criteria. GetTokens splits the text
 * into whitespace-separated words and delimited phrases. Parse hands each token to Helper.Parse,
 * and the runtime type of the returned value picks which fields that token is matched against.
 * Text tokens become substring LIKE patterns on several text fields, while integers, doubles,
 * dates, booleans and GUIDs become equality tests on fields of that kind. The class keeps no
 * state, so each call stands on its own.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvroNo.Common;
using EvroNo.Common.Data;

namespace EvroNo.Server.Api
{
    public class SearchStringParser
    {
        /// <summary>
        /// Each token adds between zero and five criteria, appended in token order. A token whose
        /// parsed type matches no case below adds nothing, and a null or empty search string yields
        /// an empty array.
        /// </summary>
        public static SearchCriteria[] Parse(string searchString)
        {
            var criteria = new List<SearchCriteria>();
            var tokens = new List<string>(GetTokens(searchString));
            foreach (var token in tokens)
            {
                var tokenValue = Helper.Parse(token);
                // The switch compares full type names as strings, so only these exact runtime
                // types produce criteria.
                switch (tokenValue.GetType().FullName)
                {
                    case "System.String":
                        // Wrapping the value in % makes each LIKE a contains-match, so the token
                        // ab becomes the pattern %ab% and matches both abc and cab.
                        criteria.Add(new SearchCriteria { Field = "Title", Operator = "LIKE", Value = "%" + tokenValue + "%" });
                        criteria.Add(new SearchCriteria { Field = "OriginalFileName", Operator = "LIKE", Value = "%" + tokenValue + "%" });
                        criteria.Add(new SearchCriteria { Field = "ServerFileName", Operator = "LIKE", Value = "%" + tokenValue + "%" });
                        criteria.Add(new SearchCriteria { Field = "StringValue", Operator = "LIKE", Value = "%" + tokenValue + "%" });
                        break;
                    // An integer is tested against two fields, both the stored integer value and
                    // the size.
                    case "System.Int32":
                        criteria.Add(new SearchCriteria { Field = "IntegerValue", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "Size", Operator = "=", Value = tokenValue });
                        break;
                    case "System.Double":
                        criteria.Add(new SearchCriteria { Field = "FloatValue", Operator = "=", Value = tokenValue });
                        break;
                    case "System.DateTime":
                        criteria.Add(new SearchCriteria { Field = "DateCreated", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "DateModified", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "DateAccessed", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "DateUploaded", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "DateTimeValue", Operator = "=", Value = tokenValue });
                        break;

                    case "System.Boolean":
                        criteria.Add(new SearchCriteria { Field = "BooleanValue", Operator = "=", Value = tokenValue });
                        break;

                    case "System.Guid":
                        criteria.Add(new SearchCriteria { Field = "DocumentId", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "OwnerId", Operator = "=", Value = tokenValue });
                        criteria.Add(new SearchCriteria { Field = "CabinetId", Operator = "=", Value = tokenValue });
                        break;
                }

            }

            return criteria.ToArray();
        }

        /// <summary>
        /// A small state machine in which inWord is set while reading an unquoted word and
        /// inQuotedText while inside delimited text; the two are never set together. Writing D for
        /// Constants.FilterDelimiter, the input ab Dx yD c yields ab, then x y with its inner space
        /// kept, then c.
        /// </summary>
        private static IEnumerable<string> GetTokens(string text)
        {
            if (string.IsNullOrEmpty(text))
                return new List<string>();

            var inWord = false;
            var inQuotedText = false;
            var tokens = new List<string>();
            var sb = new StringBuilder();
            foreach (var c in text)
            {
                if (inQuotedText)
                {
                    // A second delimiter closes the phrase, so two adjacent delimiters add an
                    // empty token.
                    if (c == Constants.FilterDelimiter)
                    {
                        tokens.Add(sb.ToString());
                        sb = new StringBuilder();
                        inQuotedText = false;
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else if (c == Constants.FilterDelimiter)
                {
                    // A delimiter directly after a word ends that word, so abDcd yields ab and
                    // then opens a phrase.
                    if (inWord)
                    {
                        tokens.Add(sb.ToString());
                        sb = new StringBuilder();
                        inWord = false;
                    }
                    inQuotedText = true;
                }
                else if (inWord)
                {
                    if (Char.IsWhiteSpace(c))
                    {
                        tokens.Add(sb.ToString());
                        sb = new StringBuilder();
                        inWord = false;
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                else
                {
                    // Leading and repeated whitespace between tokens is skipped here, so it never
                    // produces empty tokens.
                    if (Char.IsWhiteSpace(c))
                        continue;
                    inWord = true;
                    sb.Append(c);
                }
            }
            // Flushes a word that ran to the end of the text. It also flushes a phrase whose
            // closing delimiter never came, so an unterminated phrase still counts as a token.
            if (inWord || inQuotedText)
                tokens.Add(sb.ToString());

            return tokens;
        }
    }
}
