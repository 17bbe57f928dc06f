/*
 * Builds the main menu as three top-level MenuItemViewModel trees, File, Setup and Help. Each item
 * binds a display name, an optional image path and a command looked up by name in the supplied
 * dictionary. Setup items pass view models resolved from App.Kernel as the command parameter, and
 * Help items pass file paths under the install folder. Membership of Group.AdministratorsGroup
 * adds five more Setup entries. The menu is rebuilt from scratch on each call, so a user whose
 * groups change needs a new call before the menu reflects it.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using EvroNo.Client.ViewModels;
using EvroNo.Common;
using EvroNo.Common.Model;
using Ninject;

namespace EvroNo.Client.Helpers
{
    public class MenuHelper
    {
        /// <summary>
        /// user and its Groups list must be non-null. commands must hold entries under CommandExit,
        /// CommandShowPage, CommandOpenFile and CommandShowAboutDialog, or building the menu throws
        /// KeyNotFoundException.
        /// </summary>
        public static ObservableCollection<MenuItemViewModel> CreateMenu(User user, Dictionary<string, ICommand> commands)
        {
            // The File menu has a single Exit item, whose command is whatever the caller stored
            // under CommandExit.
            MenuItemViewModel fileMenu = new MenuItemViewModel
                                             {
                                                 DisplayName = "File",
                                                 MenuItems = new ObservableCollection<MenuItemViewModel>
                                                                 {
                                                                     new MenuItemViewModel
                                                                         {
                                                                             DisplayName = "Exit",
                                                                             ImageUrl = "/Images/Small/Exit.png",
                                                                             Command = commands[Constants.CommandExit]
                                                                         }
                                                                 }
                                             };

            // Every Setup item shares the one ShowPage command and differs only in its
            // CommandParameter, the view model that the command is given to show.
            MenuItemViewModel setupMenu = new MenuItemViewModel
                                              {
                                                  DisplayName = "Setup",
                                                  MenuItems = new ObservableCollection<MenuItemViewModel>
                                                                  {
                                                                      new MenuItemViewModel
                                                                          {
                                                                              // Kernel.Get runs while the menu is built, not when
                                                                              // the item is clicked. Whether each page gets a new
                                                                              // or a shared view model depends on that type's
                                                                              // binding, and a failure while resolving it surfaces
                                                                              // from CreateMenu.
                                                                              DisplayName = "Preferences",
                                                                              ImageUrl = "/Images/Small/Preferences.png",
                                                                              Command = commands[Constants.CommandShowPage],
                                                                              CommandParameter = App.Kernel.Get<PreferencesViewModel>()
                                                                          },
                                                                      new MenuItemViewModel
                                                                          {
                                                                              DisplayName = "Change Password",
                                                                              ImageUrl = "/Images/Small/Lock.png",
                                                                              Command = commands[Constants.CommandShowPage],
                                                                              CommandParameter = App.Kernel.Get<ChangePasswordViewModel>()
                                                                          },
                                                                      new MenuItemViewModel
                                                                          {
                                                                              DisplayName = "Choose Columns",
                                                                              ImageUrl = "/Images/Small/Column.png",
                                                                              Command = commands[Constants.CommandShowPage],
                                                                              CommandParameter = App.Kernel.Get<ChooseColumnsViewModel>()
                                                                          }
                                                                  }
                                              };

            // Applies the same administrators-group test as ApplicationData.IsAdministrator, but
            // to the user passed in.
            if (user.Groups.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId))
            {
                // The admin pages are appended after Choose Columns, so a non-admin Setup menu has
                // 3 items and an admin one has 8.
                setupMenu.MenuItems.Add(new MenuItemViewModel
                                            {
                                                DisplayName = "Server",
                                                ImageUrl = "/Images/Small/Server.png",
                                                Command = commands[Constants.CommandShowPage],
                                                CommandParameter = App.Kernel.Get<ServerViewModel>()
                                            });
                setupMenu.MenuItems.Add(new MenuItemViewModel
                                            {
                                                DisplayName = "Users",
                                                ImageUrl = "/Images/Small/User.png",
                                                Command = commands[Constants.CommandShowPage],
                                                CommandParameter = App.Kernel.Get<UsersViewModel>()
                                            });
                setupMenu.MenuItems.Add(new MenuItemViewModel
                                            {
                                                DisplayName = "Groups",
                                                ImageUrl = "/Images/Small/Group.png",
                                                Command = commands[Constants.CommandShowPage],
                                                CommandParameter = App.Kernel.Get<GroupsViewModel>()
                                            });
                setupMenu.MenuItems.Add(new MenuItemViewModel
                                            {
                                                DisplayName = "Cabinets",
                                                ImageUrl = "/Images/Small/Cabinet.png",
                                                Command = commands[Constants.CommandShowPage],
                                                CommandParameter = App.Kernel.Get<CabinetsViewModel>()
                                            });
                setupMenu.MenuItems.Add(new MenuItemViewModel
                                            {
                                                DisplayName = "Tags",
                                                ImageUrl = "/Images/Small/Tag.png",
                                                Command = commands[Constants.CommandShowPage],
                                                CommandParameter = App.Kernel.Get<MetadataFieldsViewModel>()
                                            });
            }

            // The guide and crib sheet items pass a full path to the open-file command, such as
            // the install folder joined with the common UserGuideName. About has no image.
            MenuItemViewModel helpMenu = new MenuItemViewModel
                                             {
                                                 DisplayName = "Help",
                                                 MenuItems = new ObservableCollection<MenuItemViewModel>
                                                                 {
                                                                     new MenuItemViewModel
                                                                         {
                                                                             // The display names take the common ProductName as a
                                                                             // prefix, so they follow that constant.
                                                                             DisplayName = EvroNo.Common.Constants.ProductName + " User Guide",
                                                                             ImageUrl = "/Images/Small/Help.png",
                                                                             Command = commands[Constants.CommandOpenFile],
                                                                             CommandParameter = Path.Combine(Helper.GetInstallFolder(), EvroNo.Common.Constants.UserGuideName)
                                                                         },
                                                                     new MenuItemViewModel
                                                                         {
                                                                             DisplayName = EvroNo.Common.Constants.ProductName + " Search Crib Sheet",
                                                                             ImageUrl = "/Images/Small/Help.png",
                                                                             Command = commands[Constants.CommandOpenFile],
                                                                             CommandParameter = Path.Combine(Helper.GetInstallFolder(), EvroNo.Common.Constants.SearchCribSheetName)
                                                                         },
                                                                     new MenuItemViewModel
                                                                         {
                                                                             DisplayName = "About " + EvroNo.Common.Constants.ProductName,
                                                                             Command = commands[Constants.CommandShowAboutDialog]
                                                                         }
                                                                 }
                                             };

            // Returned in File, Setup, Help order, which is the order in which anything bound to
            // this collection enumerates them.
            return new ObservableCollection<MenuItemViewModel> {fileMenu, setupMenu, helpMenu};
        }
    }
}
