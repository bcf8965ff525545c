/*
 * Formats a decimal-degree latitude or longitude as a degrees, minutes and seconds string with two
 * digits of hundredths of a second. Both methods use the same arithmetic. The value is scaled to
 * hundredths of an arc-second and rounded. It is then split into degrees, minutes, seconds and the
 * leftover hundredths by dividing, flooring and taking remainders.
 */
using System;

namespace IP2ViewModel
{
    class GPSCalculator
    {
        double latitude;
        double longitude;
        public GPSCalculator(double latitude, double longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }
        public String sGPSLatitudeString()
        {
            // 360000 is 3600 arc-seconds per degree times 100. Example: 48.5 becomes 17460000,
            // which gives seconds floor(174600) % 60 = 0, minutes floor(2910) % 60 = 30 and
            // degrees 48, with 0 hundredths left, so the result is 48° 30' 00.00".
            double lat = Math.Round(latitude * 360000);
            double sec = Math.Floor(lat / 100) % 60;
            double min = Math.Floor(lat / 6000) % 60;
            double deg = Math.Floor(lat / 360000);
            lat = lat % 100;
            string min_str = min.ToString();
            string sec_str = sec.ToString();
            string ms_str = lat.ToString();
            // Pads minutes, seconds and hundredths to two digits so the fields keep a fixed width.
            if (min < 10)
            {
                min_str = "0" + min.ToString();
            }
            if (sec < 10)
            {
                sec_str = "0" + sec.ToString();
            }
            if (lat < 10)
            {
                ms_str = "0" + lat.ToString();
            }
            return deg.ToString() + "° " + min_str + "' " + sec_str + "." + ms_str + "\"";
        }
        public String sGPSLongitudeString()
        {
            // Same scaling and split as the latitude method, applied to the longitude.
            double lon = Math.Round(longitude * 360000);
            double sec = Math.Floor(lon / 100) % 60;
            double min = Math.Floor(lon / 6000) % 60;
            double deg = Math.Floor(lon / 360000);
            lon = lon % 100;
            string min_str = min.ToString();
            string sec_str = sec.ToString();
            string ms_str = lon.ToString();
            if (min < 10)
            {
                min_str = "0" + min.ToString();
            }
            if (sec < 10)
            {
                sec_str = "0" + sec.ToString();
            }
            if (lon < 10)
            {
                ms_str = "0" + lon.ToString();
            }
            return deg.ToString() + "° " + min_str + "' " + sec_str + "." + ms_str + "\"";
        }
    }
}
