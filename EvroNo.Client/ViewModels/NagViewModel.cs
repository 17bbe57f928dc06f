/*
 * Shows a startup notice with a message and two commands, Continue and Buy Now, and both of them
 * close the window. A background worker counts down three seconds, updating the Continue button
 * text once a second. Only at the end of the countdown does it set CanContinue to true.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Threading;
using EvroNo.Client.Commands;
using EvroNo.Common;
namespace EvroNo.Client.ViewModels
{
    using Constants = EvroNo.Common.Constants;

    public class NagViewModel
        : WindowViewModel
    {
            public NagViewModel()
        {
            DisplayName = String.Format("{0} Express Edition", Constants.ProductName);
            Message = String.Format("Thank you for using the Express Edition of {0}", Constants.ProductName);
            _canContinue = false;
            ContinueButtonText = "Continue (3)";

            this.ContinueCommand = new RelayCommand(fn => { this.OnClose(true); });
            // Buy Now opens the pricing address through ShellOutCommand and then closes the window
            // with the same result as Continue.
            this.BuyNowCommand = new RelayCommand(fn => 
                {
                    var sh = new ShellOutCommand();
                    sh.Execute(@"http://www.vendor.example/v2/pricing.html");
                    this.OnClose(true); 
                });
            // The countdown starts as soon as the view model is built. No reference to the worker
            // is kept, and nothing cancels it.
            var worker = new BackgroundWorker();
            worker.DoWork += this.WorkerDoWork;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// This runs on the worker's thread, so these property changes are raised from that thread
        /// and not from the one that created the view model.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            ContinueButtonText = "Continue (3)";
            System.Threading.Thread.Sleep(1000);
            ContinueButtonText = "Continue (2)";
            System.Threading.Thread.Sleep(1000);
            ContinueButtonText = "Continue (1)";
            System.Threading.Thread.Sleep(1000);
            ContinueButtonText = "Continue";
            CanContinue = true;
        }

        public string Message { get; private set; }

        private string _continueButtonText;
        public string ContinueButtonText
        {
            get { return _continueButtonText; }
            private set { UpdateProperty(ref _continueButtonText, value, "ContinueButtonText"); }
        }

        private bool _canContinue;
        public bool CanContinue
        {
            get { return _canContinue; }
            private set { UpdateProperty(ref _canContinue, value, "CanContinue"); }
        }

        public ICommand ContinueCommand { get; private set; }

        public ICommand BuyNowCommand { get; private set; }
    }
}
