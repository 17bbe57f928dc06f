/*
 * Edits one cabinet's settings by reading and writing them straight on the wrapped Cabinet model,
 * except the size limit, which is shown as a whole number plus a unit and turned back into bytes
 * on save. Refresh loads the server copy (or uses the model as is when it is new) and splits its
 * byte count into a number and unit. Save rebuilds the byte count, sends the model to the API, and
 * on success reloads the shared cabinet data set and returns to the previous page. Per-property
 * error text is taken from the Cabinet model.
 */
using System;
using System.ComponentModel;

using EvroNo.Client.Helpers;
using EvroNo.Common;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Client.Interfaces;

using ConditionOperatorType = EvroNo.Common.Model.ConditionOperators;

namespace EvroNo.Client.ViewModels
{
	using Constants = EvroNo.Common.Constants;

	public class CabinetViewModel : EditPageViewModel
	{
		private readonly Cabinet _cabinet;
		private readonly IApplicationData _applicationData;
		private readonly IApi _apiService;
		private readonly IWindowService _windowService;

		/// <summary>
		/// Each string here has a matching case in the ConditionOperator setter and in
		/// GetConditionOperatorString, so adding an operator means changing all three.
		/// </summary>
		private readonly string[] _conditionOperators;
		/// <summary>
		/// Refresh and Save test only "TB" and "GB" by name; Save treats any other value as
		/// megabytes.
		/// </summary>
		private readonly string[] _storageSizes;

		private bool _canAddDocumentsIsEnabled;
		private string _storageSize;
		/// <summary>
		/// Shown in the unit held by _storageSize, not in bytes; Save turns it back into
		/// _cabinet.MaximumSize.
		/// </summary>
		private int _maximumSize;

		public CabinetViewModel(Cabinet cabinet, IApplicationData applicationData, IApi apiService, IWindowService windowService)
		{
			_cabinet = cabinet;
			_applicationData = applicationData;
			_apiService = apiService;
			_windowService = windowService;

			//Can not add documents to the sample cabinet.
			CanAddDocumentsIsEnabled = cabinet.CabinetId != Constants.SampleCabinetId;

			_conditionOperators = new[] { "=", "<>", ">", "<", ">=", "<=", "Contains", "In" };
			_storageSizes = new[] { "MB", "GB", "TB" };

			DisplayName = string.Format("Setup {0} Cabinets {0} {1}", Client.Constants.BreadcrumbSeparator, cabinet.CabinetName);
			ImageUrl = "/Images/Medium/cabinet.png";

			AddCancelToolbarItem();
		}

		public string[] ConditionOperators
		{
			get { return _conditionOperators; }
		}

		public Guid CabinetId
		{
			get { return _cabinet.CabinetId; }
		}
		public string CabinetName
		{
			get { return _cabinet.CabinetName; }
			set
			{
				_cabinet.CabinetName = value;
				OnPropertyChanged("CabinetName");
			}
		}
		public bool CanSearch
		{
			// A null flag on the model reads as false; setting it always stores a non-null value.
			get { return _cabinet.CanSearch ?? false; }
			set
			{
				_cabinet.CanSearch = value;
				OnPropertyChanged("CanSearch");
			}
		}
		public bool CanAddDocuments
		{
			get { return _cabinet.CanAddDocuments ?? false; }
			set
			{
				_cabinet.CanAddDocuments = value;
				OnPropertyChanged("CanAddDocuments");
			}
		}
		public string RootPath
		{
			get { return _cabinet.RootPath; }
			set
			{
				_cabinet.RootPath = value;
				OnPropertyChanged("RootPath");
			}
		}

		public int MaximumSize
		{
			get { return _maximumSize; }
			set { UpdateProperty(ref _maximumSize, value, "MaximumSize"); }
		}
		public string[] StorageSizes
		{
			get { return _storageSizes; }
		}
		public string StorageSize
		{
			get { return _storageSize; }
			set { UpdateProperty(ref _storageSize, value, "StorageSize"); }
		}

		public string ConditionValueA
		{
			get { return _cabinet.ConditionValueA; }
			set
			{
				_cabinet.ConditionValueA = value;
				OnPropertyChanged("ConditionValueA");
			}
		}
		/// <summary>
		/// The getter and setter round-trip through the same strings as _conditionOperators; any
		/// string the switch does not list, including "=", null or an unknown value, becomes Equal.
		/// </summary>
		public string ConditionOperator
		{
			get { return GetConditionOperatorString(_cabinet.ConditionOperatorEnum); }
			set
			{
				switch (value)
				{
					case "<>": _cabinet.ConditionOperatorEnum = ConditionOperatorType.NotEqual; break;
					case ">": _cabinet.ConditionOperatorEnum = ConditionOperatorType.GreaterThan; break;
					case ">=": _cabinet.ConditionOperatorEnum = ConditionOperatorType.GreaterThanOrEqual; break;
					case "<": _cabinet.ConditionOperatorEnum = ConditionOperatorType.LessThan; break;
					case "<=": _cabinet.ConditionOperatorEnum = ConditionOperatorType.LessThanOrEqual; break;
					case "Contains": _cabinet.ConditionOperatorEnum = ConditionOperatorType.Contains; break;
					case "In": _cabinet.ConditionOperatorEnum = ConditionOperatorType.In; break;
					default: _cabinet.ConditionOperatorEnum = ConditionOperatorType.Equal; break;
				}

				OnPropertyChanged("ConditionOperator");
			}
		}
		public string ConditionValueB
		{
			get { return _cabinet.ConditionValueB; }
			set
			{
				_cabinet.ConditionValueB = value;
				OnPropertyChanged("ConditionValueB");
			}
		}

		public string SubPathPattern
		{
			get { return _cabinet.SubPathPattern; }
			set
			{
				_cabinet.SubPathPattern = value;
				OnPropertyChanged("SubPathPattern");
			}
		}

		public bool CanAddDocumentsIsEnabled
		{
			get { return _canAddDocumentsIsEnabled; }
			set { UpdateProperty(ref _canAddDocumentsIsEnabled, value, "CanAddDocumentsIsEnabled"); }
		}

		/// <summary>
		/// A new cabinet is used as it is, with no API call; an existing one is fetched again, and
		/// a null result leaves every shown value unchanged. Values go through the property setters
		/// so each raises its change notification, even when a new cabinet's values are written
		/// back onto itself.
		/// </summary>
		protected override void Refresh()
		{
			Cabinet cabinet = _cabinet.IsNew ? _cabinet : ApiHelper.MakeCall("Get Cabinet", () => _apiService.GetCabinet(_applicationData.SessionId, _cabinet.CabinetId));
			if (cabinet == null)
				return;

			CabinetName = cabinet.CabinetName;
			ConditionValueA = cabinet.ConditionValueA;
			ConditionOperator = GetConditionOperatorString(cabinet.ConditionOperatorEnum);
			ConditionValueB = cabinet.ConditionValueB;
			RootPath = cabinet.RootPath;
			CanSearch = cabinet.CanSearch ?? false;
			CanAddDocuments = cabinet.CanAddDocuments ?? false;
			SubPathPattern = cabinet.SubPathPattern;
			// The fetched byte count is copied into the edited model so that Save compares the
			// shown size with the server value, not with an older one.
			_cabinet.MaximumSize = cabinet.MaximumSize;

			// Picks the largest unit the size reaches and rounds down, e.g. 1610612736 bytes (1.5
			// GB) shows as 1 GB; Save keeps the exact stored size unless the shown size is changed.
			if (cabinet.MaximumSize >= Constants.TeraByte) // TB
			{
				MaximumSize = (int)(cabinet.MaximumSize / Constants.TeraByte);
				StorageSize = "TB";
			}
			else if (cabinet.MaximumSize >= Constants.GigaByte)// GB
			{
				MaximumSize = (int)(cabinet.MaximumSize / Constants.GigaByte);
				StorageSize = "GB";
			}
			else
			{
				MaximumSize = (int)(cabinet.MaximumSize / Constants.MegaByte);
				StorageSize = "MB";
			}
		}
		/// <summary>
		/// Inverse of the ConditionOperator setter; an enum value the switch does not list shows as
		/// "=".
		/// </summary>
		private static string GetConditionOperatorString(ConditionOperatorType conditionOperatorEnum)
		{
			switch (conditionOperatorEnum)
			{
				case ConditionOperatorType.NotEqual: return "<>";
				case ConditionOperatorType.GreaterThan: return ">";
				case ConditionOperatorType.GreaterThanOrEqual: return ">=";
				case ConditionOperatorType.LessThan: return "<";
				case ConditionOperatorType.LessThanOrEqual: return "<=";
				case ConditionOperatorType.Contains: return "Contains";
				case ConditionOperatorType.In: return "In";
				default: return "=";
			}
		}

		/// <summary>
		/// Returns false without calling the API when validation fails; EditPageViewModel clears
		/// ChangesMade only when this returns true.
		/// </summary>
		protected override bool Save()
		{
			if (!this.IsValid)
				return false;

			// A size still showing the stored limit rounded down in its unit is left as stored.
			switch (StorageSize)
			{
				// Changing only the unit still counts as a change: a stored 1.5 GB shown as 1 GB
				// and switched to MB compares 1 with 1536, so the limit becomes 1 MB.
				case "TB":
					// The cast makes the multiplication 64-bit, so the shown number times a large
					// unit is not worked out in int.
					if (MaximumSize != _cabinet.MaximumSize / Constants.TeraByte) _cabinet.MaximumSize = (long)MaximumSize * Constants.TeraByte;
					break;
				case "GB":
					if (MaximumSize != _cabinet.MaximumSize / Constants.GigaByte) _cabinet.MaximumSize = (long)MaximumSize * Constants.GigaByte;
					break;
				default:
					if (MaximumSize != _cabinet.MaximumSize / Constants.MegaByte) _cabinet.MaximumSize = (long)MaximumSize * Constants.MegaByte;
					break;
			}

			Result result = _apiService.SaveCabinet(_applicationData.SessionId, _cabinet);
			// On success the shared cabinet list is reloaded so other pages see the change, then
			// the previous page is shown; on failure the message appears and the page stays open
			// with its edits.
			if (result.WasSuccessful)
			{
				_applicationData.RefreshDataSets(DataSets.Cabinets, _apiService);

				OnShowLastPage();
			}
			else
				_windowService.ShowMessage(result.Message, "Save Cabinet", GenericMessageBoxButton.Ok, GenericMessageBoxIcon.Warning);

			return result.WasSuccessful;
		}

		/// <summary>
		/// Validation rules for each property come from the Cabinet model's indexer, not from this
		/// class.
		/// </summary>
		public override string this[string columnName]
		{
			get { return _cabinet[columnName]; }
		}
	}
}
