/*
 * Expands tokens in text and evaluates comparisons against a context. The context is an optional
 * document, its owner, the user of an optional session and optional metadata values. Setting
 * Document or SessionId loads the owner or user from the data store at once, so the context must
 * be set before ResolveString or ResolveCondition is called; Reset clears it. ResolveString
 * replaces each known token with text and then strips leftovers. ResolveCondition turns each
 * operand into a typed value, using a variable if the name matches one and a parsed literal
 * otherwise, and compares the two.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Model;
using System.Collections;

namespace EvroNo.Server.Api
{
	public class Resolver
	{
		private readonly IDataStore _dataStore;
		private Document _document = null;
		private Guid _sessionId = Guid.Empty;

		public Resolver(IDataStore dataStore)
		{
			_dataStore = dataStore;
		}

		public Document Document
		{
			get { return _document; }
			// Setting a document also loads its owner; a null document or an owner not found in
			// the store leaves Owner null.
			set { _document = value; Owner = _document == null ? null : _dataStore.Users.GetOne(new UserByIdQuery(_document.OwnerId)); }
		}

		public User Owner
		{
			get;
			private set;
		}

		public Guid SessionId
		{
			get { return _sessionId; }
			set
			{
				_sessionId = value;
				// An empty id clears User without touching the store; an id with no stored session
				// also leaves User null.
				if (_sessionId == Guid.Empty)
				{
					this.User = null;
					return;
				}

				Session session = _dataStore.Sessions.GetOne(new SessionByIdQuery(_sessionId));

				User = session == null ? null : _dataStore.Users.GetOne(new UserByIdQuery(session.UserId));
			}
		}

		public User User
		{
			get;
			private set;
		}

		/// <summary>
		/// Metadata values for the current document. Each entry is matched to its field definition
		/// by MetadataFieldId, and entries whose field is not found are skipped.
		/// </summary>
		public List<DocumentMetadata> Metadata
		{
			get;
			set;
		}

		public void Reset()
		{
			Document = null;
			SessionId = Guid.Empty;
		}

		#region STRINGS

		/// <summary>
		/// Token groups are applied in this order: Now dates, document fields and dates, owner,
		/// session user, server name, sequence, then metadata. Tokens whose source is absent, such
		/// as document tokens with no document set, are left in place and then removed at the end,
		/// so they come out as empty text.
		/// </summary>
		public string ResolveString(string pattern)
		{
			// First determine which strings are valid and resolve them.

			pattern = ResolveStringDate(pattern, "Now", DateTime.Now);

			if (Document != null)
			{
				pattern = ResolveVariable(pattern, "DocumentId", Document.DocumentId.ToString());
				pattern = ResolveVariable(pattern, "Size", Document.Size.ToString());
				pattern = ResolveVariable(pattern, "OriginalName", Path.GetFileNameWithoutExtension(Document.OriginalFileName));
				pattern = ResolveVariable(pattern, "Title", Document.Title);
				pattern = ResolveVariable(pattern, "ClientName", Document.ClientName);
				if (Owner != null)
					pattern = ResolveStringUser(pattern, "Owner", Owner);
				pattern = ResolveStringDate(pattern, "Created", Document.DateCreated);
				pattern = ResolveStringDate(pattern, "Modified", Document.DateModified);
			}

			if (User != null)
				pattern = ResolveStringUser(pattern, "User", User);

			pattern = ResolveVariable(pattern, "ServerName", Environment.MachineName);
			// The store is asked for the next sequence number only when the exact token appears in
			// the pattern.
			if (pattern.Contains(Constants.TokenStart + "Sequence" + Constants.TokenEnd))
				pattern = ResolveVariable(pattern, "Sequence", _dataStore.Sequences.GetNextSequenceNumber().ToString());

			if (Metadata != null && Metadata.Count > 0)
			{
				var metadataFields = _dataStore.MetadataFields.GetAll().ToList();

				foreach (var md in Metadata)
				{
					var mdv = md;

					MetadataField field = metadataFields.Where(f => f.MetadataFieldId == mdv.MetadataFieldId).FirstOrDefault();

					if (field != null)
					{
						switch (field.FieldTypeEnum)
						{
							case MetadataFieldTypes.String:
								// string.Replace with a null replacement drops the token, so null
								// metadata strings and null document fields also resolve to empty
								// text.
								pattern = ResolveVariable(pattern, field.MetadataFieldName, md.StringValue);
								break;
							case MetadataFieldTypes.Integer:
								// GetValueOrDefault turns unset values into 0, false or
								// DateTime.MinValue rather than empty text.
								pattern = ResolveVariable(pattern, field.MetadataFieldName, md.IntegerValue.GetValueOrDefault().ToString());
								break;
							case MetadataFieldTypes.DateTime:
								pattern = ResolveStringDate(pattern, field.MetadataFieldName, md.DateTimeValue.GetValueOrDefault());
								break;
							case MetadataFieldTypes.Boolean:
								pattern = ResolveVariable(pattern, field.MetadataFieldName, md.BooleanValue.GetValueOrDefault().ToString());
								break;
							case MetadataFieldTypes.Float:
								pattern = ResolveVariable(pattern, field.MetadataFieldName, md.FloatValue.GetValueOrDefault().ToString());
								break;
						}
					}
				}
			}

			// Remove any remaining variables.

			pattern = Regex.Replace(pattern, @"<\w+>", string.Empty);

			return pattern;
		}

		private static string ResolveVariable(string text, string variableName, string variableValue)
		{
			// The token is the name wrapped in the configured start and end markers; every
			// occurrence is replaced.
			string token = Constants.TokenStart + variableName + Constants.TokenEnd;

			return text.Contains(token) ? text.Replace(token, variableValue) : text;
		}

		/// <summary>
		/// Builds user tokens from a prefix. With prefix Owner, for example, it fills OwnerName,
		/// OwnerInitials, OwnerLastInitial and the rest, using Helper for first words and initials.
		/// </summary>
		private static string ResolveStringUser(string text, string variablePrefix, User user)
		{
			text = ResolveVariable(text, variablePrefix + "Id", user.UserId.ToString());
			text = ResolveVariable(text, variablePrefix + "Name", user.FullName);
			text = ResolveVariable(text, variablePrefix + "FirstName", Helper.GetFirstWord(user.FirstNames));
			text = ResolveVariable(text, variablePrefix + "FirstNames", user.FirstNames);
			text = ResolveVariable(text, variablePrefix + "LastName", user.LastName);
			text = ResolveVariable(text, variablePrefix + "Initials", Helper.GetInitials(user.FullName));
			text = ResolveVariable(text, variablePrefix + "FirstInitial", Helper.GetInitials(Helper.GetFirstWord(user.FirstNames)));
			text = ResolveVariable(text, variablePrefix + "FirstInitials", Helper.GetInitials(user.FirstNames));
			text = ResolveVariable(text, variablePrefix + "LastInitial", Helper.GetInitials(user.LastName));

			return text;
		}

		/// <summary>
		/// Single-letter specifiers get a trailing space and are then trimmed, because .NET reads a
		/// lone letter such as "M" or "d" as a standard format. With the space it is the custom
		/// specifier. For example, day 5 of month 3 at 14:07 gives M "3", D "5", H24 "14", H "2"
		/// and N "7".
		/// </summary>
		private static string ResolveStringDate(string text, string variablePrefix, DateTime date)
		{
			text = ResolveVariable(text, variablePrefix + "YYYY", date.ToString("yyyy"));
			text = ResolveVariable(text, variablePrefix + "YY", date.ToString("yy"));
			text = ResolveVariable(text, variablePrefix + "MMMM", date.ToString("MMMM"));
			text = ResolveVariable(text, variablePrefix + "MMM", date.ToString("MMM"));
			text = ResolveVariable(text, variablePrefix + "MM", date.ToString("MM"));
			text = ResolveVariable(text, variablePrefix + "M", date.ToString("M ").Trim());
			text = ResolveVariable(text, variablePrefix + "DDDD", date.ToString("dddd"));
			text = ResolveVariable(text, variablePrefix + "DDD", date.ToString("ddd"));
			text = ResolveVariable(text, variablePrefix + "DD", date.ToString("dd"));
			text = ResolveVariable(text, variablePrefix + "D", date.ToString("d ").Trim());
			// HH24 and H24 use the 24-hour clock, while HH and H use the 12-hour clock; N means
			// minutes because M already means month.
			text = ResolveVariable(text, variablePrefix + "HH24", date.ToString("HH"));
			text = ResolveVariable(text, variablePrefix + "H24", date.ToString("H ").Trim());
			text = ResolveVariable(text, variablePrefix + "HH", date.ToString("hh"));
			text = ResolveVariable(text, variablePrefix + "H", date.ToString("h ").Trim());
			text = ResolveVariable(text, variablePrefix + "NN", date.ToString("mm"));
			text = ResolveVariable(text, variablePrefix + "N", date.ToString("m ").Trim());
			text = ResolveVariable(text, variablePrefix + "SS", date.ToString("ss"));
			text = ResolveVariable(text, variablePrefix + "S", date.ToString("s ").Trim());
			text = ResolveVariable(text, variablePrefix + "TT", date.ToString("tt"));
			text = ResolveVariable(text, variablePrefix + "YYYYMMDD", date.ToString("yyyyMMdd"));
			text = ResolveVariable(text, variablePrefix + "YYMMDD", date.ToString("yyMMdd"));
			text = ResolveVariable(text, variablePrefix + "DDMMYYYY", date.ToString("ddMMyyyy"));
			text = ResolveVariable(text, variablePrefix + "DDMMYY", date.ToString("ddMMyy"));
			text = ResolveVariable(text, variablePrefix + "HHNNSS", date.ToString("HHmmss"));
			text = ResolveVariable(text, variablePrefix + "HHNN", date.ToString("HHmm"));
			// The bare prefix gives the full date and time with two-digit day, abbreviated month
			// name and 24-hour time.
			text = ResolveVariable(text, variablePrefix, date.ToString("dd MMM yyyy HH:mm:ss"));

			return text;
		}

		#endregion

		#region CONDITIONS

		/// <summary>
		/// Both operands go through ResolveValue, so either side may be a variable or a literal. If
		/// their types differ, the other side is converted to double when one side is a double,
		/// otherwise to long when one side is a long. For example, an int from CreatedYYYY compared
		/// with a long operand becomes a long. Any other mismatch, such as a string against an int,
		/// returns false before comparing, and a conversion that cannot parse its input throws.
		/// </summary>
		public bool ResolveCondition(string valueA, ConditionOperators @operator, string valueB)
		{
			object objectA = ResolveValue(valueA);
			object objectB = ResolveValue(valueB);

			// Standardise the objects if possible.

			if (objectA.GetType().FullName != objectB.GetType().FullName)
			{
				if (objectA is double)
				{
					objectB = Convert.ToDouble(objectB);
				}
				else if (objectA is long)
				{
					objectB = Convert.ToInt64(objectB);
				}
				else if (objectB is double)
				{
					objectA = Convert.ToDouble(objectA);
				}
				else if (objectB is long)
				{
					objectA = Convert.ToInt64(objectA);
				}
				else
				{
					return false;	// Give up!
				}
			}

			// Do the comparison.

			int comparison = Comparer.Default.Compare(objectA, objectB);

			switch (@operator)
			{
				case ConditionOperators.Equal:
					return comparison == 0;
				case ConditionOperators.NotEqual:
					return comparison != 0;
				case ConditionOperators.GreaterThan:
					return comparison > 0;
				case ConditionOperators.LessThan:
					return comparison < 0;
				case ConditionOperators.GreaterThanOrEqual:
					return comparison > 0 || comparison == 0;
				case ConditionOperators.LessThanOrEqual:
					return comparison < 0 || comparison == 0;
			}

			// An operator not handled by the switch yields false.
			return false;
		}

		/// <summary>
		/// The first match wins, in this order: Now date parts, document dates and fields, owner,
		/// session user, server name, sequence, then metadata. Anything else is parsed as a literal
		/// by Helper.Parse. As a result, a literal equal to a variable name is read as that
		/// variable. Document text fields return empty text instead of null.
		/// </summary>
		private object ResolveValue(string value)
		{
			// First determine which variables are valid and resolve them.

			object resolved = ResolveConditionDate(value, "Now", DateTime.Now);

			if (resolved != null)
				return resolved;

			if (Document != null)
			{
				resolved = ResolveConditionDate(value, "Created", Document.DateCreated);
				if (resolved != null)
					return resolved;

				resolved = ResolveConditionDate(value, "Modified", Document.DateModified);
				if (resolved != null)
					return resolved;

				if (value == "DocumentId")
					return Document.DocumentId.ToString();
				if (value == "Size")
					return Document.Size;
				if (value == "OriginalFileName")
					return Document.OriginalFileName ?? string.Empty;
				if (value == "Title")
					return Document.Title ?? string.Empty;
				if (value == "ClientName")
					return Document.ClientName ?? string.Empty;
			}

			if (Owner != null)
			{
				resolved = ResolveConditionUser(value, "Owner", Owner);
				if (resolved != null)
					return resolved;
			}

			// The user is consulted only while a session id is set.
			if (SessionId != Guid.Empty && User != null)
			{
				resolved = ResolveConditionUser(value, "User", User);
				if (resolved != null)
					return resolved;
			}

			if (value == "ServerName")
				return Environment.MachineName;
			// Each operand naming Sequence asks the store for a number separately.
			if (value == "Sequence")
				return _dataStore.Sequences.GetNextSequenceNumber();

			if (Metadata != null && Metadata.Count > 0)
			{
				var metadataFields = _dataStore.MetadataFields.GetAll().ToList();

				foreach (var md in Metadata)
				{
					var mdv = md;

					// The lambda runs immediately inside FirstOrDefault, using the copy taken
					// above.
					MetadataField field = metadataFields.Where(f => f.MetadataFieldId == mdv.MetadataFieldId).FirstOrDefault();

					if (field != null)
					{
						switch (field.FieldTypeEnum)
						{
							case MetadataFieldTypes.String:
								if (value == field.MetadataFieldName)
									return md.StringValue ?? string.Empty;
								break;
							case MetadataFieldTypes.Integer:
								if (value == field.MetadataFieldName)
									return md.IntegerValue.GetValueOrDefault();
								break;
							case MetadataFieldTypes.DateTime:
								resolved = ResolveConditionDate(value, field.MetadataFieldName, md.DateTimeValue.GetValueOrDefault());
								if (resolved != null)
									return resolved;
								break;
							case MetadataFieldTypes.Boolean:
								if (value == field.MetadataFieldName)
									return md.BooleanValue.GetValueOrDefault();
								break;
							case MetadataFieldTypes.Float:
								if (value == field.MetadataFieldName)
									return md.FloatValue.GetValueOrDefault();
								break;
						}
					}
				}
			}

			// Reached only when no variable name matched this value.
			return Helper.Parse(value);
		}

		/// <summary>
		/// Numeric parts come back as int, and month names, day names and AM/PM as strings. The
		/// bare prefix comes back as a DateTime rebuilt from text, which drops fractions of a
		/// second. Null means the value is not a token for this prefix, so the caller goes on to
		/// the next source.
		/// </summary>
		private static object ResolveConditionDate(string value, string variablePrefix, DateTime date)
		{
			if (value == variablePrefix + "YYYY")
				return int.Parse(date.ToString("yyyy"));
			if (value == variablePrefix + "YY")
				return int.Parse(date.ToString("yy"));
			if (value == variablePrefix + "MMMM")
				return date.ToString("MMMM");
			if (value == variablePrefix + "MMM")
				return date.ToString("MMM");
			if (value == variablePrefix + "MM")
				return int.Parse(date.ToString("MM"));
			if (value == variablePrefix + "M")
				return int.Parse(date.ToString("M ").Trim());
			if (value == variablePrefix + "DDDD")
				return date.ToString("dddd");
			if (value == variablePrefix + "DDD")
				return date.ToString("ddd");
			if (value == variablePrefix + "DD")
				return int.Parse(date.ToString("dd"));
			if (value == variablePrefix + "D")
				return int.Parse(date.ToString("d ").Trim());
			if (value == variablePrefix + "HH24")
				return int.Parse(date.ToString("HH"));
			if (value == variablePrefix + "H24")
				return int.Parse(date.ToString("H ").Trim());
			if (value == variablePrefix + "HH")
				return int.Parse(date.ToString("hh"));
			if (value == variablePrefix + "H")
				return int.Parse(date.ToString("h ").Trim());
			if (value == variablePrefix + "NN")
				return int.Parse(date.ToString("mm"));
			if (value == variablePrefix + "N")
				return int.Parse(date.ToString("m ").Trim());
			if (value == variablePrefix + "SS")
				return int.Parse(date.ToString("ss"));
			if (value == variablePrefix + "S")
				return int.Parse(date.ToString("s ").Trim());
			if (value == variablePrefix + "TT")
				return date.ToString("tt");
			if (value == variablePrefix + "YYYYMMDD")
				return int.Parse(date.ToString("yyyyMMdd"));
			if (value == variablePrefix + "YYMMDD")
				return int.Parse(date.ToString("yyMMdd"));
			// int.Parse drops leading zeros, so DDMMYY on day 5 of month 3 yields a number
			// starting 503, with the leading zero lost.
			if (value == variablePrefix + "DDMMYYYY")
				return int.Parse(date.ToString("ddMMyyyy"));
			if (value == variablePrefix + "DDMMYY")
				return int.Parse(date.ToString("ddMMyy"));
			if (value == variablePrefix + "HHNNSS")
				return int.Parse(date.ToString("HHmmss"));
			if (value == variablePrefix + "HHNN")
				return int.Parse(date.ToString("HHmm"));
			if (value == variablePrefix)
				return DateTime.Parse(date.ToString("dd MMM yyyy HH:mm:ss"));

			return null;
		}

		/// <summary>
		/// Gives the same user values as ResolveStringUser, returned as strings, or null when the
		/// value names none of them.
		/// </summary>
		private static object ResolveConditionUser(string value, string variablePrefix, User user)
		{
			if (value == variablePrefix + "Id")
				return user.UserId.ToString();
			if (value == variablePrefix + "Name")
				return user.FullName;
			if (value == variablePrefix + "FirstName")
				return Helper.GetFirstWord(user.FirstNames);
			if (value == variablePrefix + "FirstNames")
				return user.FirstNames;
			if (value == variablePrefix + "LastName")
				return user.LastName;
			if (value == variablePrefix + "Initials")
				return Helper.GetInitials(user.FullName);
			if (value == variablePrefix + "FirstInitial")
				return Helper.GetInitials(Helper.GetFirstWord(user.FirstNames));
			if (value == variablePrefix + "FirstInitials")
				return Helper.GetInitials(user.FirstNames);
			if (value == variablePrefix + "LastInitial")
				return Helper.GetInitials(user.LastName);

			return null;
		}

		#endregion
	}
}
