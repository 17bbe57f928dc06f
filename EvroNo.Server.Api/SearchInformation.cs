/*
 * Carries one search's filter text, its total and returned match counts, and a queue of matched
 * document ids.
 */
using System;
using System.Collections.Generic;

namespace EvroNo.Server.Api
{
	public class SearchInformation
	{
		public string Filter
		{
			get;
			set;
		}

		public int TotalMatches
		{
			get;
			set;
		}

		public int ReturnedMatches
		{
			get;
			set;
		}

		public Queue<Guid> DocumentIds
		{
			get;
			set;
		}
	}
}
