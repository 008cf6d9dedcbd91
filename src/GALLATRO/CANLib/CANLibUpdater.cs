/*
 * Checks for and installs a newer copy of a signed XML data file from web URLs. IsUpdateAvailable
 * downloads a small XML timestamp document, reads the TimeStamp attribute of its first suitable
 * CANLIB element as DateTime ticks, and compares it with the same attribute in the local file.
 * GetUpdate downloads the full file into the temp folder, confirms it parses up to a CANLIB
 * element, verifies its enveloped XML signature against an embedded RSA public key, and only then
 * overwrites the local file. The async wrappers run these blocking methods on the thread pool, and
 * most failures come back as false rather than as exceptions.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace GALLATRO.CANLib
{
    public class CANLibUpdater
    {
        /// <summary>
        /// Any exception, such as an unreadable file, a missing or duplicated Signature element or
        /// a signature that does not match the key, is turned into false.
        /// </summary>
        private static bool ValidateCANLibFile(string filePath)
        {
            try
            {
                // PersistKeyInCsp set to false keeps the named key container from being stored
                // after use; only the public key below is imported, so this provider can verify
                // signatures but not create them.
                RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "CANLIB_XML2" }) { PersistKeyInCsp = false };
                rsaKey.FromXmlString(@"<RSAKeyValue><Modulus>n/VXGeQeu/bEkBW+Q9jNe5BMgu9vVqW/13Eg/9d2Syrlk7KroA5b8Y6l2RE5YH0yTly3DirffsqeKEcJef5EPw54bBkleEaExBCLKumUQh5BaK4z+uc9Hjc96fBQ9qiKYLdNG3Eb2H8wPCd4I7YvjB7aSioEFsTM8Z6o/4dhNvE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");

                // PreserveWhitespace must stay true because whitespace is part of the signed
                // content; dropping it changes the canonical form and makes verification fail.
                XmlDocument xmlDoc = new XmlDocument { PreserveWhitespace = true };
                xmlDoc.Load(filePath);
                return VerifyXml(xmlDoc, rsaKey);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool VerifyXml(XmlDocument xmlDoc, RSA key)
        {
            if (xmlDoc == null) throw new ArgumentException("xmlDoc");
            if (key == null) throw new ArgumentException("key");

            SignedXml signedXml = new SignedXml(xmlDoc);
            // Signature elements are found anywhere in the document by tag name, and exactly one
            // is required; zero, or two or more, throw, which ValidateCANLibFile turns into false.
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }

            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More that one signature was found for the document.");
            }

            signedXml.LoadXml((XmlElement)nodeList[0]);

            return signedXml.CheckSignature(key);
        }

        public static bool IsUpdateAvailable(string canlib_ts_url, string canlib_localPath)
        {
            string timestamp = "";
            try
            {
                WebClient wc = new WebClient { Encoding = Encoding.UTF8 };
                timestamp = wc.DownloadString(canlib_ts_url);
            }
            catch (Exception)
            {
                // When the timestamp cannot be downloaded, no update is reported.
                return false;
            }

            string str = Path.GetTempPath();
            // Keeps a copy of the downloaded timestamp document in the temp folder; a failure to
            // write it is not caught here.
            File.WriteAllText(Path.Combine(str, str, "dl_cl_ts.xml"), timestamp);

            DateTime? tmpTS = null;
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(timestamp)))
            {
                while (xmlReader.Read())
                {
                    long tsL;
                    // Only a CANLIB element whose TimeStamp parses as an integer counts, and the
                    // first such element wins; the number is DateTime ticks, so "0" means
                    // DateTime.MinValue.
                    if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "CANLIB") && xmlReader.HasAttributes && Int64.TryParse(xmlReader.GetAttribute("TimeStamp"), out tsL))
                    {
                        tmpTS = new DateTime(tsL);
                        break;
                    }
                }
            }
            if (tmpTS == null) return false;

            DateTime? tmpLocalTS = null;
            if (File.Exists(canlib_localPath))
            {
                using (XmlReader xmlReader = XmlReader.Create(canlib_localPath))
                {
                    byte b = 0;
                    // The byte flag limits the search to the first CANLIB element; if it has no
                    // attributes, tmpLocalTS stays null and the rest of the file is read for
                    // nothing. A missing TimeStamp converts to 0 ticks, while non-numeric text
                    // throws out of this method.
                    while (xmlReader.Read() && (tmpLocalTS == null))
                    {
                        if ((b == 0) && (xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "CANLIB"))
                        {
                            b++;
                            if (xmlReader.HasAttributes)
                            {
                                tmpLocalTS = new DateTime(Convert.ToInt64(xmlReader.GetAttribute("TimeStamp")));
                            }
                        }
                    }
                }
            }
            // A missing local file or local timestamp counts as an update; otherwise only a
            // strictly newer remote value does, e.g. remote 200 ticks against local 100 gives
            // true, and equal values give false.
            if (tmpLocalTS == null) return true;
            if (tmpTS > tmpLocalTS) return true;
            return false;

        }

        /// <summary>
        /// Instance wrapper that runs the static check on a thread-pool thread so the caller is not
        /// blocked.
        /// </summary>
        public async Task<bool> IsUpdateAvailableAsync(string canlib_ts_url, string canlib_localPath)
        {
            return await Task.Run(() => CANLibUpdater.IsUpdateAvailable(canlib_ts_url, canlib_localPath));
        }

        public static bool GetUpdate(string canlib_url, string canlib_localPath, DownloadProgressChangedEventHandler ProgressHandler)
        {
            // Any earlier download is removed first, so a stale file from a previous run cannot be
            // validated and copied.
            string tmpFile = Path.Combine(Path.GetTempPath(), "dl_cl.txt");
            if (File.Exists(tmpFile)) File.Delete(tmpFile);

            try
            {
                WebClient wcClient = new WebClient();
                wcClient.DownloadProgressChanged += ProgressHandler;
                wcClient.Encoding = Encoding.UTF8;
                // DownloadFileAsync reports progress through ProgressHandler, and the busy-wait
                // below turns it back into a blocking call before the file is read.
                wcClient.DownloadFileAsync(new Uri(canlib_url), tmpFile);
                while (wcClient.IsBusy) Thread.Sleep(1);
                using (XmlReader xmlReader = XmlReader.Create(tmpFile))
                {
                    bool bb = true;
                    // This pass only proves the download is well-formed XML up to the first CANLIB
                    // element with a non-empty TimeStamp; a parse error lands in the catch and
                    // returns false.
                    while (xmlReader.Read() && bb)
                    {
                        if ((xmlReader.NodeType == XmlNodeType.Element) && (xmlReader.Name == "CANLIB") && xmlReader.HasAttributes && xmlReader.GetAttribute("TimeStamp") != "") bb = false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            // The signature check runs before the copy, so a download that fails validation does
            // not replace the local file.
            if (!ValidateCANLibFile(tmpFile)) return false;
            try
            {
                // The third argument lets the copy overwrite an existing local file.
                File.Copy(tmpFile, canlib_localPath, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> GetUpdateAsync(string canlib_url, string canlib_localPath, DownloadProgressChangedEventHandler ProgressHandler)
        {
            return await Task.Run(() => CANLibUpdater.GetUpdate(canlib_url, canlib_localPath, ProgressHandler));
        }

    }
}
