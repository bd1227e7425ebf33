// Stand-in for ZXing.Net.Mobile (camera scanning, not served here): the scanning options the app
// sets on the scanner view.
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Milliseconds during which a second read after an accepted one is ignored.</summary>
        public int DelayBetweenContinuousScans { get; set; }

        /// <summary>Milliseconds between analysed frames (a camera setting: no frames here).</summary>
        public int DelayBetweenAnalyzingFrames { get; set; }

        /// <summary>Milliseconds before the first frame is analysed (a camera setting: no frames here).</summary>
        public int InitialDelayBeforeAnalyzingFrames { get; set; }

        /// <summary>Formats that are decoded; null or empty means every format.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}
