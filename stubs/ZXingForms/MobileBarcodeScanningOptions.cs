// Stands in for ZXing.Mobile.MobileBarcodeScanningOptions of ZXing.Net.Mobile: the formats the scanner looks for.
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>The formats to decode; empty means every format ZXing knows.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
