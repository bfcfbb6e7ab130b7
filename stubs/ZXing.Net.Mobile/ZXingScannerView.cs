// Stands in for ZXing.Net.Mobile's Forms scanner view. The camera is a device: the host feeds it
// what the camera would see (Scan), ZXing.Net decodes that with the view's options, and while the
// view is scanning and analysing, OnScanResult is raised with the decoded ZXing.Result.
using System;
using ZXing.Common;
using ZXing.Mobile;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; }

        /// <summary>This camera has no torch.</summary>
        public bool HasTorch => false;

        public bool IsTorchOn { get; set; }

        /// <summary>
        /// Decodes one camera frame of 8-bit grey pixels; returns the result, which is raised through
        /// OnScanResult only while the view is scanning and analysing.
        /// </summary>
        public Result Scan(byte[] grayPixels, int width, int height)
        {
            var options = Options ?? new MobileBarcodeScanningOptions();
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = options.AutoRotate,
                TryInverted = options.TryInverted,
                Options = new DecodingOptions
                {
                    TryHarder = options.TryHarder,
                    UseCode39ExtendedMode = options.UseCode39ExtendedMode,
                    PossibleFormats = options.PossibleFormats?.Count > 0 ? options.PossibleFormats : null
                }
            };
            var result = reader.Decode(grayPixels, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
            if (result != null && IsScanning && IsAnalyzing)
                OnScanResult?.Invoke(result);
            return result;
        }

        /// <summary>Shows the camera a code holding the text, drawn by ZXing.Net, and scans it.</summary>
        public Result Scan(string text, BarcodeFormat format = BarcodeFormat.QR_CODE)
        {
            var matrix = new BarcodeWriterGeneric
            {
                Format = format,
                Options = new EncodingOptions { Width = 300, Height = 300, Margin = 4 }
            }.Encode(text);
            var pixels = new byte[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            return Scan(pixels, matrix.Width, matrix.Height);
        }
    }
}
