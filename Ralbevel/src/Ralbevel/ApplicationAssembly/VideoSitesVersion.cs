/*
 * Checks whether a newer build of an add-on assembly is offered on a web server. The constructor
 * picks the assembly name, file name and ini key for the chosen enum value. VersionCheck reads the
 * installed version through AppHelper.GetGACVersion, downloads the ini text, takes the version and
 * update URL from the line holding the key, and compares four numeric parts. Results are left in
 * the public fields sCurrentVersion, sServerVersion, sUpdateUrl and bNewVersionFound, which
 * callers read after VersionCheck returns.
 */
using Ralbevel.ApplicationUtils;
using System;
using System.IO;
using System.Net;

namespace Ralbevel.ApplicationAssembly
{
    public class VideoSitesVersion
    {
        private string sUpdateIniUrl = "https://www.ralbevel.com/software/videosites.ini";
        private string sUpdateIniID = "videosites_1";
        private string sAssemblyname = "HDX4VideoSites, Version=1.0.8.124, Culture=neutral, PublicKeyToken=b33f3752cf2ac3e6";
        private string sFilename = "HDX4VideoSites.dll";
        public bool bNewVersionFound;
        public string sServerVersion;
        public string sCurrentVersion;
        public string sUpdateUrl;

        private VideoSitesVersion()
        {
            
        }

        /// <summary>
        /// An enum value matched by no case keeps the field initializers, which equal the version-1
        /// settings; NotUsed sets all three to empty strings.
        /// </summary>
        public VideoSitesVersion(HDX4VIDEOSITESVERSION version)
        {
            switch (version)
            {
                case HDX4VIDEOSITESVERSION.HDX4VideoSitesVersion1:
                    {
                        sAssemblyname = "HDX4VideoSites, Version=1.0.8.124, Culture=neutral, PublicKeyToken=b33f3752cf2ac3e6";
                        sFilename = "HDX4VideoSites.dll";
                        sUpdateIniID = "videosites_1";
                        break;
                    }
                case HDX4VIDEOSITESVERSION.HDX4VideoSitesVersion3:
                    {
                        sAssemblyname = "HDX4Videosites3, Version=3.0.0.0, Culture=neutral, PublicKeyToken=bd6964864aebeffd, processorArchitecture=x86";
                        sFilename = "HDX4VideoSites3.dll";
                        sUpdateIniID = "videosites_3";
                        break;
                    }
                case HDX4VIDEOSITESVERSION.HDX4VideoSitesNotUsed:
                    {
                        sAssemblyname = String.Empty;
                        sFilename = String.Empty;
                        sUpdateIniID = String.Empty;
                        break;
                    }

            }
        }

        public string Assemblyname
        {
            get { return sAssemblyname; }
        }
        public string Filename
        {
            get { return sFilename; }
        }


        public bool VersionCheck()
        {
            sCurrentVersion = GetCurrentVersion();
            sServerVersion = GetServerVersion();

            if (sCurrentVersion == null || sServerVersion == null)
            {
                return false;
            }

            int iCurrentMajorVersion = 0;
            int iCurrentMinorVersion = 0;
            int iCurrentYearVersion = 0;
            int iCurrentDateVersion = 0;

            ConvertVersionToInt(sCurrentVersion, out iCurrentMajorVersion, out iCurrentMinorVersion, out iCurrentYearVersion, out iCurrentDateVersion);


            int iServerMajorVersion = 0;
            int iServerMinorVersion = 0;
            int iServerYearVersion = 0;
            int iServerDateVersion = 0;

            ConvertVersionToInt(sServerVersion, out iServerMajorVersion, out iServerMinorVersion, out iServerYearVersion, out iServerDateVersion);

            if (iCurrentMajorVersion < iServerMajorVersion)
            {
                bNewVersionFound = true;
            }
            else if (iCurrentMajorVersion == iServerMajorVersion
                && iCurrentMinorVersion < iServerMinorVersion)
            {
                bNewVersionFound = true;
            }
            else if (iCurrentMajorVersion == iServerMajorVersion
                  && iCurrentMinorVersion == iServerMinorVersion
                  && iCurrentYearVersion < iServerYearVersion)
            {
                bNewVersionFound = true;
            }
            else if (iCurrentMajorVersion == iServerMajorVersion
                  && iCurrentMinorVersion == iServerMinorVersion
                  && iCurrentYearVersion == iServerYearVersion
                  && iCurrentDateVersion < iServerDateVersion)
            {
                bNewVersionFound = true;
            }

            // bNewVersionFound is only ever set to true here, so after one positive result a later
            // call on the same instance also returns true.
            return bNewVersionFound;
        }

        private string GetCurrentVersion()
        {
            string sVersion = AppHelper.GetGACVersion(sAssemblyname).ToString();
            if (String.IsNullOrEmpty(sVersion))
            { sVersion = "1.0.0.0"; }
            return sVersion;
        }

        private string GetServerVersion()
        {
            string sVersion = new Version(0, 0, 0, 0).ToString();
            string sFileContent = DownloadUpdateIni();
            // Exit if file was not downloaded
            if (sFileContent == null)
            { return null; }

            using (StringReader sr = new StringReader(sFileContent))
            {
                string line = String.Empty;
                while ((line = sr.ReadLine()) != null)
                {
                    // Contains is a substring test and each match overwrites the previous one, so
                    // the last matching line wins.
                    if (line.Contains(sUpdateIniID))
                    {
                        string sTempVersion = line.Remove(0, line.IndexOf(";") + 1);
                        sVersion = sTempVersion.Remove(sTempVersion.IndexOf(";"));
                        string sTempUrl = sTempVersion;
                        sTempUrl = sTempUrl.Remove(0, sTempUrl.IndexOf(";") + 1);
                        sTempUrl = sTempUrl.Remove(sTempUrl.IndexOf(";"));
                        sUpdateUrl = sTempUrl;
                    }
                }
            }

            return sVersion;
        }

        private string DownloadUpdateIni()
        {
            WebClient client = new WebClient();
            string sFileContent = null;
            try
            {
                // Any exception from the download is caught and turned into null, which
                // VersionCheck takes as no result; the client is disposed in every case.
                sFileContent = client.DownloadString(sUpdateIniUrl);
            }
            catch
            {
                sFileContent = null;
            }
            finally
            {
                client.Dispose();
            }
            return sFileContent;
        }

        /// <summary>
        /// Splits on '.' or ',' and fills at most four parts, reading left to right until any other
        /// character. Missing parts stay 0 and parts after the fourth are ignored: "2.1-beta" gives
        /// 2,1,0,0 and "3,0,7" gives 3,0,7,0. A part beyond the int range makes Convert.ToInt32
        /// throw.
        /// </summary>
        private void ConvertVersionToInt(string sVersion, out int iMajorVersion, out int iMinorVersion, out int iYearVersion, out int iDateVersion)
        {
            iMajorVersion = 0;
            iMinorVersion = 0;
            iYearVersion = 0;
            iDateVersion = 0;
            int iCounter = 1;
            int iStrPosEnd = 0;
            string sNumber = null;
            for (int i = 0; i < sVersion.Length; i++)
            {
                // a letter or dash (e.g. 2.1-beta) ends the numeric version
                if (!char.IsDigit(sVersion[i]) && sVersion[i] != ',' && sVersion[i] != '.')
                    break;
                if (sVersion[i] != ','
                    && sVersion[i] != '.')
                {
                    if (iCounter == 1)
                    {
                        // sNumber collects the digits of the current part and is re-parsed after
                        // each digit, so "124" yields 1, then 12, then 124.
                        sNumber += sVersion[i];
                        iMajorVersion = Convert.ToInt32(sNumber, 10);
                    }

                    if (iCounter == 2)
                    {
                        sNumber += sVersion[i];
                        iMinorVersion = Convert.ToInt32(sNumber, 10);
                    }

                    if (iCounter == 3)
                    {
                        sNumber += sVersion[i];
                        iYearVersion = Convert.ToInt32(sNumber, 10);
                    }

                    if (iCounter == 4)
                    {
                        sNumber += sVersion[i];
                        iDateVersion = Convert.ToInt32(sNumber, 10);
                    }
                    iStrPosEnd++;
                }
                else
                {
                    // A separator moves on to the next part and clears the digit buffer; two
                    // separators in a row skip a part, leaving it 0.
                    iCounter++;
                    iStrPosEnd = 0;
                    sNumber = null;
                }
            }
        }
    }
}
