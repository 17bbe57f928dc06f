/*
 * Seeds a freshly installed data store. Populate adds an administrator user if it is absent,
 * points the two bundled cabinets at folders under the product folder, shifts every document date
 * so the newest one equals now, and finally adds the system sequence. IsPopulated uses the
 * existence of any sequence as its marker. Because the sequence is written last, a run that fails
 * at an earlier step still reports unpopulated. Both methods catch every exception and log it when
 * a logger was supplied.
 */
using System;
using System.IO;
using System.Linq;

using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
	public class RepositoryPopulator
	{
		private readonly IDataStore _dataStore;
		/// <summary>
		/// May be null; each use checks it before logging.
		/// </summary>
		private readonly ILogger _logger;

		public RepositoryPopulator(IDataStore dataStore, ILogger logger)
		{
			_dataStore = dataStore;
			_logger = logger;
		}

		public bool IsPopulated()
		{
			bool isPopulated = false;

			try
			{
				// A failure while reading sequences is logged with the inner exception's message
				// when there is one, and reported as not populated.
				isPopulated = _dataStore.Sequences.GetAll().Any();
			}
			catch (Exception e)
			{
				if (_logger != null)
					_logger.Log("Unexpected error whilst calling IsPopulated: " + (e.InnerException ?? e).Message);
			}

			return isPopulated;
		}

		public Result Populate()
		{
			Result result = new Result();

			try
			{
				// Add an administrators user and assign the user to the administrators group.

				Group administratorsGroup = _dataStore.Groups.GetOne(new GroupByIdQuery(Group.AdministratorsGroup.GroupId));
				User administratorsUser = _dataStore.Users.GetOne(new UserByIdQuery(Guid.Parse("A4B6484D-C2EE-4AE0-ABA4-3293A0D267CE")));

				// The user is looked up by its fixed id, so a second run leaves an existing
				// administrator untouched.
				if (administratorsUser == null)
				{
					administratorsUser = new User()
					{
						UserId = Guid.Parse("A4B6484D-C2EE-4AE0-ABA4-3293A0D267CE"),
						FirstNames = "Administrator",
						EnableAutomaticLogin = false,
						IsActive = true,
						LoginId = "Admin",
						LoginPasswordHash = Helper.CreateMd5Hash(string.Empty)
					};
					// The user joins the group loaded above before the first save.
					administratorsUser.Groups.Add(administratorsGroup);

					_dataStore.Users.Add(administratorsUser);
					_dataStore.Users.SaveChanges();
				}

				// Set the cabinet location paths for the default and sample cabinets (assumed to be in their default locations) and change the
				// dates on all existing documents to be current dates.

				IQueryable<Cabinet> cabinets = _dataStore.Cabinets.GetAll();

				Cabinet defaultCabinet = cabinets.FirstOrDefault(c => c.CabinetName == "Default");
				// A missing cabinet throws, and the catch below turns that into a failed Result
				// carrying the message.
				if (defaultCabinet == null)
					throw new EvroNoException(ErrorMessages.CabinetNotFound);
				defaultCabinet.RootPath = Path.Combine(Path.Combine(Helper.GetProductFolder(), Constants.CabinetsFolder), "Default");

				Cabinet sampleCabinet = _dataStore.Cabinets.GetAll().Where(c => c.CabinetId == Constants.SampleCabinetId).FirstOrDefault();
				if (sampleCabinet == null)
					throw new EvroNoException(ErrorMessages.CabinetNotFound);
				sampleCabinet.RootPath = Path.Combine(Path.Combine(Helper.GetProductFolder(), Constants.CabinetsFolder), "Samples");

				_dataStore.Cabinets.SaveChanges();

				// The latest value across all four date kinds of all documents is the reference
				// point for the shift.
				DateTime latestDocumentDate = new DateTime[]
				{
					_dataStore.Documents.GetAll().Max(d => d.DateCreated),
					_dataStore.Documents.GetAll().Max(d => d.DateModified),
					_dataStore.Documents.GetAll().Max(d => d.DateAccessed),
					_dataStore.Documents.GetAll().Max(d => d.DateUploaded)
				}.Max();
				// Adding one offset to every date keeps their spacing. For example, if the newest
				// date is ten days old, every date moves forward ten days and the newest becomes
				// now.
				TimeSpan timeSpan = DateTime.Now.Subtract(latestDocumentDate);

				foreach (var document in _dataStore.Documents.GetAll())
				{
					document.DateCreated = document.DateCreated.Add(timeSpan);
					document.DateModified = document.DateModified.Add(timeSpan);
					document.DateAccessed = document.DateAccessed.Add(timeSpan);
					document.DateUploaded = document.DateUploaded.Add(timeSpan);
				}

				_dataStore.Documents.SaveChanges();

				// Add the system sequence.

				Sequence systemSequence = new Sequence { SequenceId = Constants.SystemSequenceId, SequenceNumber = 0 };

				_dataStore.Sequences.Add(systemSequence);
				_dataStore.Sequences.SaveChanges();
			}
			catch (Exception e)
			{
				if (_logger != null)
					_logger.Log("Unexpected error whilst calling Populate: " + e.Message);

				// The returned Result carries the exception message; without an exception the
				// Result created at the start is returned.
				result = new Result(e.Message);
			}

			return result;
		}
	}
}
