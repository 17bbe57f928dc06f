/*
 * Picks the cabinet a new document should be saved to by narrowing all stored cabinets in stages:
 * the sample cabinet, cabinets closed to new documents, cabinets without enough free disk space,
 * cabinets whose stored documents plus this one would exceed their maximum size, and cabinets
 * whose condition fails. When a stage leaves nothing, a result with an error specific to that
 * stage is returned. Among the survivors, cabinets whose condition actually matched win over
 * unconditional ones, and ties are broken at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
	public class CabinetSelector
	{
		private readonly IFileManager _fileManager;
		private readonly IDataStore _dataStore;
		private readonly Resolver _resolver;

		public CabinetSelector(IFileManager fileManager, IDataStore dataStore)
		{
			_fileManager = fileManager;
			_dataStore = dataStore;
			// The resolver is bound to the constructor's data store, while SelectCabinet reads
			// cabinets and documents from the store passed to it.
			_resolver = new Resolver(_dataStore);
		}

		/// <summary>
		/// One Random is shared by all instances; callers lock on it before use because Random is
		/// not thread-safe.
		/// </summary>
		private static readonly Random Random = new Random(Environment.TickCount);

		public Result<Cabinet> SelectCabinet(DocumentInformation document, IDataStore dataStore)
		{
			if (document == null || dataStore == null)
			{
				return new Result<Cabinet>(ErrorMessages.InvalidArguments);
			}
			if (_fileManager == null)
			{
				return new Result<Cabinet>(ErrorMessages.NoFileManagerAvailable);
			}

			var cabinets = dataStore.Cabinets.GetAll().ToList();
			if (cabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetAvailable);
			}

			// Remove the sample cabinet from our list
			cabinets.RemoveAll(c => c.CabinetId == Constants.SampleCabinetId);

			// Remove any cabinets that are no longer allowed to accept new documents
			cabinets.RemoveAll(c => c.CanAddDocuments != true);

			if (cabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetsAbleToSaveDocumentsTo);
			}

			// Remove any cabinets that are full at the physical level
			foreach (var cabinet in cabinets.ToArray())
			{
				var freeSpace = _fileManager.GetFreeSpace(cabinet.RootPath);
				// Physical check: the free space on the volume holding the cabinet's root path
				// must cover the document's size on disk.
				if (freeSpace < document.Document.SizeOnDisk)
				{
					// Remove it.
					cabinets.Remove(cabinet);
				}
			}

			if (cabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetWithPhysicalSpace);
			}

			// Let's calculate the cabinet usage.
			var cabinetUsage = dataStore.Documents.GetAll()
				.GroupBy(d => d.CabinetId)
				.Select(g => new { CabinetId = g.Key, CurrentSize = g.Sum(d => d.SizeOnDisk) });

			// Remove any cabinets that don't have room for the document logically

			foreach (var cabinet in cabinets.ToArray())
			{
				var cabinetId = cabinet.CabinetId;
				// A cabinet with no documents has no group, so SingleOrDefault yields 0. Example:
				// current size 80, document 30, maximum 100 gives 110 > 100, so the cabinet is
				// removed.
				var cabinetSize = cabinetUsage.Where(c => c.CabinetId == cabinetId).Select(t => t.CurrentSize).SingleOrDefault();

				if (cabinetSize + document.Document.SizeOnDisk > cabinet.MaximumSize)
				{
					// Remove this cabinet
					cabinets.Remove(cabinet);
				}
			}

			if (cabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetWithLogicalSpace);
			}


			// Hand the document and its metadata to the resolver for the conditions
			_resolver.Document = document.Document;
			// The resolver keeps the document and metadata as instance state, so they must be set
			// before any condition is evaluated.
			_resolver.Metadata = document.Metadata;

			// Run through any conditions
			var conditionedCabinets = cabinets.Where(c => String.IsNullOrEmpty(c.ConditionValueA) || String.IsNullOrEmpty(c.ConditionValueB) || _resolver.ResolveCondition(c.ConditionValueA, c.ConditionOperatorEnum, c.ConditionValueB)).ToList();
			// A cabinet missing either condition value passes without evaluation, so this is empty
			// only when every remaining cabinet has a condition and all of them failed.
			if (conditionedCabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetAvailable);
			}

			var cabinetsWithRealConditions = conditionedCabinets.Where(c => !String.IsNullOrEmpty(c.ConditionValueA) && !String.IsNullOrEmpty(c.ConditionValueB)).ToList();

			// Cabinets whose condition matched take precedence; unconditional cabinets are used
			// only when no conditioned cabinet matched.
			var validCabinets = cabinetsWithRealConditions.Count == 0 ? conditionedCabinets : cabinetsWithRealConditions;

			if (validCabinets.Count == 0)
			{
				return new Result<Cabinet>(ErrorMessages.NoCabinetAvailable);
			}
			else if (validCabinets.Count == 1)
			{
				return new Result<Cabinet>(validCabinets[0]);
			}
			lock (Random)
				return new Result<Cabinet>(validCabinets[Random.Next(validCabinets.Count)]);
		}
	}
}
