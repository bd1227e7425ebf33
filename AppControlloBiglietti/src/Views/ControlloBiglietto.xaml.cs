/*
 * Shows a camera scanner view that reads QR codes and passes each decoded result to the page's
 * view model for checking. The constructor sets up the scanner, OnAppearing attaches the result
 * handler, restarts scanning and runs the view model's init command, and OnDisappearing reverses
 * those steps. Exceptions in these steps are reported to App Center Crashes instead of being
 * thrown.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using AppControlloBiglietti.Controls;
using AppControlloBiglietti.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

namespace AppControlloBiglietti.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ControlloBiglietto : CalrotroContentPage
    {
        public ControlloBiglietto()
        {
            try
            {
                InitializeComponent();

                // Limits decoding to QR codes and sets each scanner delay to 20 ms, so frames are
                // analysed again soon after a read.
                scanView.Options = new MobileBarcodeScanningOptions
                {
                    DelayBetweenContinuousScans = 20,
                    DelayBetweenAnalyzingFrames = 20,
                    InitialDelayBeforeAnalyzingFrames = 20,
                    PossibleFormats = new List<BarcodeFormat>
                    { BarcodeFormat.QR_CODE}
                };

                scanView.IsAnalyzing = true;
                scanView.IsScanning = true;
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                scanView.OnScanResult += ScanView_OnScanResult;
                // The batch groups the two scanner flags so they are applied together when the
                // batch is committed.
                scanView?.BatchBegin();
                scanView.IsAnalyzing = true;
                scanView.IsScanning = true;
                scanView?.BatchCommit();
                (BindingContext as ControlloBigliettoViewModel).InitCommand.Execute();
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// The scan is stored on the view model before ControllaQRCode runs, so the command runs
        /// with the new result already set.
        /// </summary>
        private void ScanView_OnScanResult(Result result)
        {
            try
            {
                var viewModel = BindingContext as ControlloBigliettoViewModel;
                viewModel.Result = result;
                viewModel.ControllaQRCode.Execute();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                scanView.IsAnalyzing = false;
                scanView.IsScanning = false;
                // This matches the subscription in OnAppearing, so showing the page again does not
                // attach a second handler.
                scanView.OnScanResult -= ScanView_OnScanResult;
                (BindingContext as ControlloBigliettoViewModel).DisappearingCommand.Execute();
                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returning true consumes the back press, so the page is not popped here; analysis stops
        /// and the view model's Annulla command runs instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as ControlloBigliettoViewModel;
            scanView.IsAnalyzing = false;
            viewModel.Annulla.Execute();
            return true;
        }


    }
}
