/*
 * Builds the explorer tree shown to a user: a Documents branch holding My Documents and All
 * Documents search nodes, each with six date-range children, and a Setup branch of page links.
 * Search nodes run CommandPerformSearch with a query from SearchQueryHelper as their parameter.
 * Setup children run CommandShowPage with a view model resolved from App.Kernel. Five more Setup
 * pages are added only for members of the administrators group, and the All Documents "Today" node
 * is handed back as the default item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvroNo.Client.ViewModels;
using EvroNo.Common.Model;
using Ninject;

namespace EvroNo.Client.Helpers
{
    public class ExplorerHelper
    {
		/// <summary>
		/// The commands dictionary must contain the CommandPerformSearch and CommandShowPage keys,
		/// or the indexer throws KeyNotFoundException.
		/// </summary>
		public static ObservableCollection<ExplorerItemViewModel> CreateExplorer(User user, Dictionary<string, System.Windows.Input.ICommand> commands, out ExplorerItemViewModel defaultItem)
		{
			// My Documents queries are built from user.UserId, while the All Documents queries
			// take no user; each parent node runs a query of its own, not just its children.
			var myDocumentsNode = new ExplorerItemViewModel
			{
				DisplayName = "My Documents",
				ImageUrl = "/Images/Small/document.png",
				IsExpanded = true,
				Command = commands[Constants.CommandPerformSearch],
				CommandParameter = SearchQueryHelper.MyDocumentsQuery(user.UserId),
				ExplorerItems = new ObservableCollection<ExplorerItemViewModel>
				{
					new ExplorerItemViewModel { DisplayName = "Today", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsTodayQuery(user.UserId) },
					new ExplorerItemViewModel { DisplayName = "Yesterday", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsYesterdayQuery(user.UserId) },
					new ExplorerItemViewModel { DisplayName = "This Week", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsThisWeekQuery(user.UserId) },
					new ExplorerItemViewModel { DisplayName = "Last Week", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsLastWeekQuery(user.UserId) },
					new ExplorerItemViewModel { DisplayName = "This Month", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsThisMonthQuery(user.UserId) },
					new ExplorerItemViewModel { DisplayName = "Last Month", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.MyDocumentsLastMonthQuery(user.UserId) }
				}
			};

			var allDocumentsNode = new ExplorerItemViewModel
			{
				DisplayName = "All Documents",
				IsExpanded = true,
				ImageUrl = "/Images/Small/document.png",
				Command = commands[Constants.CommandPerformSearch],
				CommandParameter = SearchQueryHelper.AllDocumentsQuery(),
				ExplorerItems = new ObservableCollection<ExplorerItemViewModel>
				{
					new ExplorerItemViewModel { DisplayName = "Today", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsTodayQuery() },
					new ExplorerItemViewModel { DisplayName = "Yesterday", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsYesterdayQuery() },
					new ExplorerItemViewModel { DisplayName = "This Week", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsThisWeekQuery() },
					new ExplorerItemViewModel { DisplayName = "Last Week", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsLastWeekQuery() },
					new ExplorerItemViewModel { DisplayName = "This Month", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsThisMonthQuery() },
					new ExplorerItemViewModel { DisplayName = "Last Month", Command = commands[Constants.CommandPerformSearch], CommandParameter = SearchQueryHelper.AllDocumentsLastMonthQuery() }
				}
			};
			
			// The Documents and Setup roots have no Command, so selecting them runs nothing; Setup
			// is also marked as not selectable.
			var documentsNode = new ExplorerItemViewModel
			{
				DisplayName = "Documents",
				ImageUrl = "/Images/Small/document.png",
				IsExpanded = true,
				ExplorerItems = new ObservableCollection<ExplorerItemViewModel>
				{
					myDocumentsNode,
					allDocumentsNode
				}
			};
        
			// Each Setup view model is resolved while the tree is built, not when the item is
			// clicked, and that instance is what CommandShowPage receives.
			var setupNode = new ExplorerItemViewModel
			{
				DisplayName = "Setup",
				IsExpanded = true,
				IsSelectable = false,
				ImageUrl = "/Images/Small/setup.png",
				ExplorerItems = new ObservableCollection<ExplorerItemViewModel>
				{
					new ExplorerItemViewModel { DisplayName = "Preferences", ImageUrl = "/Images/Small/Preferences.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<PreferencesViewModel>() },
					new ExplorerItemViewModel { DisplayName = "Change Password", ImageUrl = "/Images/Small/Lock.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<ChangePasswordViewModel>() },
					new ExplorerItemViewModel { DisplayName = "Choose Columns", ImageUrl = "/Images/Small/Column.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<ChooseColumnsViewModel>() }
				}
			};
			
			// Membership is decided by GroupId alone; user.Groups must not be null, since Any
			// throws ArgumentNullException on a null source.
			if(user.Groups.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId))
			{
				// These five items follow the three common ones, so an administrator's Setup list
				// has eight children and anyone else's has three.
				setupNode.ExplorerItems.Add(new ExplorerItemViewModel { DisplayName = "Server", ImageUrl = "/Images/Small/Server.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<ServerViewModel>() });
				setupNode.ExplorerItems.Add(new ExplorerItemViewModel { DisplayName = "Users", ImageUrl = "/Images/Small/User.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<UsersViewModel>() });
				setupNode.ExplorerItems.Add(new ExplorerItemViewModel { DisplayName = "Groups", ImageUrl = "/Images/Small/Group.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<GroupsViewModel>() });
				setupNode.ExplorerItems.Add(new ExplorerItemViewModel { DisplayName = "Cabinets", ImageUrl = "/Images/Small/Cabinet.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<CabinetsViewModel>() });
				setupNode.ExplorerItems.Add(new ExplorerItemViewModel { DisplayName = "Tags", ImageUrl = "/Images/Small/Tag.png", Command = commands[Constants.CommandShowPage], CommandParameter = App.Kernel.Get<MetadataFieldsViewModel>() });
			}

			// Index 1 of documentsNode is allDocumentsNode and its child 0 is "Today", so
			// reordering either collection changes the default item.
			defaultItem = documentsNode.ExplorerItems[1].ExplorerItems[0];

			// Only the two roots are returned; My Documents and All Documents are reached through
			// documentsNode.ExplorerItems.
			return new ObservableCollection<ExplorerItemViewModel>
			{
				documentsNode,
				setupNode
			};			
		}
    }
}
