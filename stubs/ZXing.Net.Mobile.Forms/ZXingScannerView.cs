// Stand-in for ZXing.Net.Mobile.Forms (camera scanner view, not served here): there is no camera,
// so the phone stand-in hands the view the text of the code it "sees" through SimulaLettura; the view
// raises OnScanResult with a ZXing.Result only while it is scanning and analysing.
using System;
using System.Text;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView),
                defaultValueCreator: b => new MobileBarcodeScanningOptions());

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        private DateTime ultimaLettura = DateTime.MinValue;

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        /// <summary>
        /// The camera reads a QR code holding <paramref name="testo"/>. Returns false, raising
        /// nothing, when the view is not scanning or analysing, when the options exclude QR codes,
        /// or when the read falls within DelayBetweenContinuousScans of the previous one.
        /// </summary>
        public bool SimulaLettura(string testo)
        {
            var opzioni = Options ?? new MobileBarcodeScanningOptions();
            if (!IsScanning || !IsAnalyzing)
            {
                return false;
            }
            if (opzioni.PossibleFormats != null && opzioni.PossibleFormats.Count > 0
                && !opzioni.PossibleFormats.Contains(BarcodeFormat.QR_CODE))
            {
                return false;
            }
            var adesso = DateTime.UtcNow;
            if ((adesso - ultimaLettura).TotalMilliseconds < opzioni.DelayBetweenContinuousScans)
            {
                return false;
            }
            ultimaLettura = adesso;

            var risultato = new Result(testo, Encoding.UTF8.GetBytes(testo), null, BarcodeFormat.QR_CODE);
            OnScanResult?.Invoke(risultato);
            return true;
        }
    }
}
