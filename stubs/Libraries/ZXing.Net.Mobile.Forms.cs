// Stand-in for ZXing.Net.Mobile.Forms, which no registry here serves: the scanner view without a
// camera. The camera (the phone stand-in) calls RaiseScanResult with what it reads; the result
// type is the served ZXing.Net's.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        public void RaiseScanResult(Result result)
        {
            OnScanResult?.Invoke(result);
        }
    }
}
