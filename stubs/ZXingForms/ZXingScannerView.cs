// Stands in for ZXing.Net.Mobile.Forms.ZXingScannerView: a picture file plays the camera frame, decoded with the served ZXing.Net.
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using StbImageSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public event ScanResultDelegate OnScanResult;

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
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

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>
        /// Shows the picture (PNG, BMP, JPEG, GIF, TGA) to the camera: decodes it with the formats of Options and,
        /// while the view is scanning and analysing, raises OnScanResult and executes ScanResultCommand with the
        /// result on the calling thread, as the camera's analysis thread does. Returns the result, or null when
        /// no code was found.
        /// </summary>
        public Result ScanFile(string picturePath)
        {
            var picture = ImageResult.FromMemory(File.ReadAllBytes(picturePath), ColorComponents.RedGreenBlueAlpha);
            var frame = new RGBLuminanceSource(picture.Data, picture.Width, picture.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var formats = Options?.PossibleFormats;
            var reader = new BarcodeReaderGeneric { AutoRotate = true };
            reader.Options.TryHarder = true;
            reader.Options.PossibleFormats = formats != null && formats.Count > 0 ? new List<BarcodeFormat>(formats) : null;

            var result = reader.Decode(frame);
            if (result != null && IsScanning && IsAnalyzing)
            {
                OnScanResult?.Invoke(result);
                ScanResultCommand?.Execute(result);
            }
            return result;
        }
    }
}
