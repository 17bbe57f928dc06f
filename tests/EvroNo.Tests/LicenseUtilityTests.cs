using EvroNo.Server.License.Utility.Modules;
using EvroNo.Server.License.Utility.ViewModels;
using Ninject;
using Xunit;
using License = EvroNo.Server.Api.License;

namespace EvroNo.Tests
{
    public class LicenseUtilityTests
    {
        [Fact]
        public void MainViewModelShowsTheExpressEditionThatLicenseGives()
        {
            // Built as App builds it: a kernel loaded with DefaultModule, then Get<MainViewModel>.
            var viewModel = new StandardKernel(new DefaultModule()).Get<MainViewModel>();
            var license = new License(null, true);

            // The licensing stand-in refuses every change, so the buttons leave the values as they were.
            viewModel.ChangeSerialNumberCommand.Execute(null);
            viewModel.ActivateCommand.Execute(null);
            viewModel.DeactivateCommand.Execute(null);
            viewModel.ResetCommand.Execute(null);

            Assert.Equal("Express Edition", license.Edition);
            Assert.Equal(license.Edition, viewModel.Edition);
            Assert.Equal("3", viewModel.ConcurrentUsers);
            Assert.Equal("1000", viewModel.MaximumDocuments);
            Assert.Equal(new[] { "Disabled", "Disabled", "Disabled" },
                new[] { viewModel.AllowFullSqlServer, viewModel.AllowTenPlusTags, viewModel.AllowMultipleCabinets });
            Assert.Null(viewModel.SerialNumber);
        }
    }
}
