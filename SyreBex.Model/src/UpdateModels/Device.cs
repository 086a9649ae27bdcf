/*
 * Plain data object of device attributes held as auto-properties; strings start null, while
 * screenHeight, screenWidth and androidApiLevel start at 0.
 */
namespace SyreBex.Model.UpdateModels
{
    public class Device
    {
        public string model { get; set; }

        public string emuiVersion { get; set; }

        public string romVersion { get; set; }

        public string osVersion { get; set; }

        public string homeCountry { get; set; }

        public string lang { get; set; }

        public string deliveryPlace { get; set; }

        public string plmn { get; set; }

        public string deviceType { get; set; }

        public string platform { get; set; }

        public string imei { get; set; }

        public string oaid { get; set; }

        public string udid { get; set; }

        public string sn { get; set; }

        /// <summary>
        /// The screen dimensions are plain ints with no unit or range check.
        /// </summary>
        public int screenHeight { get; set; }

        public int screenWidth { get; set; }

        public string network { get; set; }

        public int androidApiLevel { get; set; }

        public string gaid { get; set; }

    }
}
