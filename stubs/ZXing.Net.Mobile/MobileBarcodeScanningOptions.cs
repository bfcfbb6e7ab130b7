// Stands in for ZXing.Mobile's scanning options. The camera settings (resolution, native scanning)
// are a device's and only kept; the decoding settings are handed to ZXing.Net.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool TryHarder { get; set; }

        public bool TryInverted { get; set; }

        public bool AutoRotate { get; set; }

        public bool UseCode39ExtendedMode { get; set; }

        public bool UseNativeScanning { get; set; }

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}
