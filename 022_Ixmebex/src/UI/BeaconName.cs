/*
 * Holds a flat set of string constants naming beacon types, several with numbered or plus-suffixed
 * variants such as "WSM 6" and "WSM 6+". The class has no state or methods, and because the
 * members are const their text is copied into any code that refers to them when that code is
 * compiled.
 */
namespace Ixmebex.UI
{
    public class BeaconName
    {
        public const string Compatt6 = "Compatt 6";
        public const string Compatt5 = "Compatt 5";
        public const string DPT6G = "DPT 6G";
        public const string DPTi6G = "DPTi 6G";
        public const string DPT = "DPT";
        public const string DPTi = "DPTi";
        public const string WMT = "WMT";
        public const string WSM6 = "WSM 6";
        public const string WSM6Plus = "WSM 6+";
        public const string WSM = "WSM";
        public const string GyroCompatt6 = "GyroCompatt 6";
        public const string GyroCompatt5 = "GyroCompatt 5";
        public const string RovNav6 = "RovNav 6";
        public const string NanoResponder = "NanoResponder";
        public const string AvTrak6 = "AvTrak 6";
        public const string AvTrak2 = "AvTrak 2";
        public const string HPR = "HPR";
        public const string PGT = "PGT";
        public const string AODC = "AODC";
        public const string PVT = "PVT";
        public const string SST = "SST";
        public const string OBC = "OBC";
    }
}
