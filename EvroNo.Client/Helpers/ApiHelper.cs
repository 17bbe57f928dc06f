using System;
using System.Linq;
using System.Windows;
using EvroNo.Client.ViewModels;
using EvroNo.Client.Windows;
using EvroNo.Common.Model;
using Ninject;

namespace EvroNo.Client.Helpers
{
    /// <summary>
    /// Makes the screens' API calls. A failed call shows the error window: Retry calls again,
    /// Cancel gives the caller nothing, Abort also closes the main window so the user logs on
    /// again.
    /// </summary>
    public class ApiHelper
    {
        /// <summary>
        /// The value the call returned, or the type's default when it failed.
        /// </summary>
        public static T MakeCall<T>(string description, Func<Result<T>> call)
        {
            var result = (Result<T>)MakeCallUntilDone(description, call);
            return result == null ? default(T) : result.ReturnValue;
        }

        /// <summary>
        /// True when the call succeeded.
        /// </summary>
        public static bool MakeCall(string description, Func<Result> call)
        {
            return MakeCallUntilDone(description, call) != null;
        }

        private static Result MakeCallUntilDone(string description, Func<Result> call)
        {
            while (true)
            {
                var result = call();
                if (result.WasSuccessful)
                    return result;

                // Background callers (the poll, the search fetch) show the window on the UI thread.
                var viewModel = new ErrorViewModel(result.Message, description);
                Action showError = () => App.Kernel.Get<IWindowService>().ShowDialog(new ErrorWindow(), viewModel);
                if (App.IsRunningOnStartupThread())
                    showError();
                else
                    Application.Current.Dispatcher.Invoke(showError);

                if (viewModel.Result == ErrorWindowResults.Retry)
                    continue;

                if (viewModel.Result == ErrorWindowResults.Abort)
                {
                    // Closing the main window logs out and, as a restart is required, logs on again.
                    App.RestartRequired = true;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var window in Application.Current.Windows.OfType<MainWindow>().ToList())
                            window.Close();
                    });
                }
                return null;
            }
        }
    }
}
