using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Configuration;
using Microsoft.Win32;
using Obrerix.Crypto;

namespace Obrerix.BaseUtils
{
    /// <summary>
    /// Obrerix.BaseUtils.Common
    /// </summary>
	public class Common
	{
        /// <summary>
        /// Get the key value from registry.
        /// </summary>
        /// <param name="strRegistryPath">The registry path. For example: If the registry path in the registry editor is HKEY_LOCAL_MACHINE->Software->ABCIT, the function of this input parameter is [ABCIT]. The [HKEY_LOCAL_MACHINE] is fixed and it won't taking in consideration of this input parameter. </param>
        /// <param name="strRegistryKey">The registry key. For function of this paramater, take a look on parameter strRegistryPath comment</param>
        /// <returns>Returns string value</returns>
        public String GetRegistryItem(String strRegistryPath, String strRegistryKey)
        {
            string strReturn = "";
            RegistryKey objRegistryKey = null;
            string strMessage = "";

            try
            {
                // Only HKEY_LOCAL_MACHINE\Software is searched, so the caller passes the path
                // below Software, e.g. "ABCIT" opens Software\ABCIT.
                objRegistryKey = Registry.LocalMachine.OpenSubKey("Software\\" + strRegistryPath);
                // A missing subkey or value makes a null here, and the catch below turns that into
                // the registry message.
                strReturn = objRegistryKey.GetValue(strRegistryKey).ToString();
            }
            catch (Exception)
            {
                strMessage = MessageElement.strInvalidRegPathKey;
                throw new Exception(strMessage);
            }
            finally
            {
                if (objRegistryKey != null)
                {
                    objRegistryKey.Close();
                }
                objRegistryKey = null;
            }

            return strReturn;
        }

        /// <summary>
        /// Get connection string
        /// </summary>
        /// <param name="strXMLFullPath">Full path of XML config file, EG: d:\xxx\aaa.xml</param>
        /// <param name="strSystem">System that needed to read the database connection string from xml</param>
        /// <returns>Returns connection string</returns>
        public String GetConnString(String strXMLFullPath, String strSystem)
        {
            string strConnString = "";

            try
            {
                strConnString = GetXMLParam(strXMLFullPath, strSystem, "ConnStr");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return strConnString;
        }

        /// <summary>
        /// Overloading for GetConnString
        /// Get the connection string and decrypt the username and password in the connection string using 128 AES decryption
        /// </summary>
        /// <param name="strXMLFullPath">Full path of XML config file, EG: d:\xxx\aaa.xml</param>
        /// <param name="strSystem">System that needed to read the database connection string from xml</param>
        /// <param name="blnIsEncrypted">Make sure the connStr in the xml that needed to be decrypted has been encrypted.</param>
        /// <returns>Returns connection string</returns>
        public String GetConnString(String strXMLFullPath, String strSystem, bool blnIsEncrypted)
        {
            string strConnString = "";

            try
            {
                strConnString = GetXMLParam(strXMLFullPath, strSystem, "ConnStr");
                
                // The split and rejoin run only when decrypting, so a plain string is returned
                // exactly as read.
                if (blnIsEncrypted)
                {
                    // Splits on every ';', so a value that itself contains ';' would be cut into
                    // separate segments.
                    string[] arrSplit = strConnString.Split(';');

                    decryptUserPassword(arrSplit);

                    // Rejoining drops empty segments and ends with ';', e.g. "A=1;;B=2" becomes
                    // "A=1;B=2;".
                    strConnString = joinConnString(arrSplit);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return strConnString;
        }

        /// <summary>
        /// Overloading for GetConnString
        /// Get the connection string and decrypt the username and password in the connection string using 128 AES decryption
        /// </summary>
        /// <param name="strXMLFullPath">Full path of XML config file, EG: d:\xxx\aaa.xml</param>
        /// <param name="strSystem">System that needed to read the database connection string from xml</param>
        /// <param name="blnIsEncrypted">Make sure the connStr in the xml that needed to be decrypted has been encrypted.</param>
        /// <param name="strConnNodeToRead">Allow developer to decide which connString node they want to read in the XML. Default value is "ConnStr", 
        /// eg: If the xml node is <ConnStr1> <ConnStr2>, pass the <ConnStr1> or <ConnStr2> to the next level so it will read based on the node passed in.
        /// </param>
        /// <returns>Returns connection string</returns>
        public String GetConnString(String strXMLFullPath, String strSystem, bool blnIsEncrypted, 
            String strConnNodeToRead)
        {
            string strConnString = "";

            try
            {
                strConnString = GetXMLParam(strXMLFullPath, strSystem, strConnNodeToRead);
                
                if (blnIsEncrypted)
                {
                    string[] arrSplit = strConnString.Split(';');

                    decryptUserPassword(arrSplit);

                    strConnString = joinConnString(arrSplit);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return strConnString;
        }

        /// <summary>
        /// Get the parameter value from XML config file with 1 level tag
        /// </summary>
        /// <param name="strXMLPath">The path of the XML config file. Eg: D:\ABC\Config.xml</param>
        /// <param name="strTagName">The 1st tag name in the XML file. Eg: <Var1>Value</Var1></param>
        /// <returns>Return string value</returns>
        public String GetXMLParam(String strXMLPath, String strTagName)
        {
            XmlDocument oXmlDoc;
            string strReturnValue = "";

            oXmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched during
            // Load.
            oXmlDoc.XmlResolver = null;

            // Only a local file path is accepted here; a path that does not exist throws the
            // invalid-path message before any parsing.
            if (File.Exists(strXMLPath))
            {
                oXmlDoc.Load(strXMLPath);
            }
            else
            {
                oXmlDoc = null;
                throw new Exception(MessageElement.strInvalidXMLPath);
            }
            // Jump to the node inside the XML documents
            if (oXmlDoc.GetElementsByTagName(strTagName).Count != 0)
            {
                strReturnValue = oXmlDoc.GetElementsByTagName(strTagName).Item(0).InnerText;
            }
            else
            {
                oXmlDoc = null;
                throw new Exception(MessageElement.strInvalidNodeName);
            }

            oXmlDoc = null;

            return strReturnValue;
        }

        /// <summary>
        /// Get the parameter value from XML config file with 2 level tag
        /// </summary>
        /// <param name="strXMLPath">The path of the XML config file. Eg: D:\ABC\Config.xml</param>
        /// <param name="strParentTag">The 1st tag name in the XML file. Eg: <ConnRec><NonTC>123</NonTC></ConnRec></param>
        /// <param name="strChildTag">The 2nd tag name in the XML file. Eg: <ConnRec><NonTC>123</NonTC></ConnRec></param>
        /// <returns>Return string value</returns>
        public String GetXMLParam(String strXMLPath, String strParentTag, String strChildTag)
        {
            XmlDocument oXmlDoc;
            XmlNodeList oXmlNodeList;
            string strOuterXml;
            string strReturnValue = "";

            oXmlDoc = new XmlDocument();
            oXmlDoc.XmlResolver = null;

            if (File.Exists(strXMLPath))
            {
                oXmlDoc.Load(strXMLPath);
            }
            else
            {
                oXmlDoc = null;
                throw new Exception(MessageElement.strInvalidXMLPath);
            }

            if (oXmlDoc.GetElementsByTagName(strParentTag).Count != 0)
            {
                oXmlNodeList = oXmlDoc.GetElementsByTagName(strParentTag);
                strOuterXml = oXmlNodeList.Item(0).OuterXml;
                // Reloading the parent's outer XML as a new document confines the child search
                // that follows to this one parent.
                oXmlDoc.LoadXml(strOuterXml);
            }
            else
            {
                oXmlDoc = null;
                throw new Exception(MessageElement.strInvalidParentTag);
            }

            if (oXmlDoc.GetElementsByTagName(strChildTag).Count != 0)
            {
                strReturnValue = oXmlDoc.GetElementsByTagName(strChildTag).Item(0).InnerText;
            }
            else
            {
                oXmlDoc = null;
                throw new Exception(MessageElement.strInvalidChildTag);
            }

            oXmlDoc = null;
            oXmlNodeList = null;

            return strReturnValue;
        }

        /// <summary>
        /// Get the xml config path
        /// </summary>
        /// <param name="eApplicationType">Type of application. Web application or windows application</param>
        /// <param name="strAppsKeyOfXMLFileName">Please pass in the key name with difference keys depending on the Applicaiton Type.
        /// Application key as per below for both web app and win app :-
        /// SAPSyncTSToTCSSAP - XML File Name "SAPIntentionToTCAASAPSettingsXML.xml"
        /// SAPTSSyncToTC - XML File Name "SAPIntentionToTCSettingsXML.xml"
        /// SAPGPSStoTC - XML File Name "SAPGPSToTCSettingsXML.xml"
        /// SAPGPSStoTCA - XML File Name "SAPGPSToTCASettingsXML.xml"
        /// SAPOrderstatusTStoSAP - XML File Name "SAPOrderStatusSettingsXML.xml"
        /// SAPStockMP - XML File Name "SAPStockMP_SAPSettingsXML.xml"
        /// SAPMP    - XML File Name "SAPStockMP_TSCSettingsXML.xml"
        /// MPSub    - XML File Name "SubcontractorMPSettingsXML.xml"
        /// </param>
        /// <returns>Returns the string value containing whole xml full path</returns>
        public String GetXMLConfigPath(BaseEnum.eAppsType eApplicationType, 
            String strAppsKeyOfXMLFileName)
        {
            string strPath = "";
            string strXMLFileName = "";
            string strXMLFullPath = "";
            string strErrOccurs = "";

            try
            {
                // Check if the main xml path key name appear in app settings
                if (ConfigurationManager.AppSettings["GeneralXMLPath"] == null)
                {
                    if (eApplicationType == BaseEnum.eAppsType.WebApplication)
                    {
                        strErrOccurs = MessageElement.strInvalidKeyWeb.Replace("[AppKey]", "GeneralXMLPath");
                    }
                    else
                    {
                        strErrOccurs = MessageElement.strInvalidKeyWin.Replace("[AppKey]", "GeneralXMLPath");
                    }

                    // A NullReferenceException is thrown so that the first catch below rethrows it
                    // with the same prepared message.
                    throw new NullReferenceException(strErrOccurs);
                }
                // Check if the input application type key name appear in app settings
                else if (ConfigurationManager.AppSettings[strAppsKeyOfXMLFileName] == null)
                {
                    if (eApplicationType == BaseEnum.eAppsType.WebApplication)
                    {
                        strErrOccurs = MessageElement.strInvalidKeyWeb.Replace("[AppKey]", 
                            strAppsKeyOfXMLFileName);
                    }
                    else
                    {
                        strErrOccurs = MessageElement.strInvalidKeyWin.Replace("[AppKey]", 
                            strAppsKeyOfXMLFileName);
                    }

                    throw new NullReferenceException(strErrOccurs);
                }
                else
                {
                    strPath = ConfigurationManager.AppSettings["GeneralXMLPath"];
                    strXMLFileName = ConfigurationManager.AppSettings[strAppsKeyOfXMLFileName];
                    // The two values are joined with no separator, so GeneralXMLPath must end with
                    // one, e.g. "D:\Cfg\" + "a.xml" gives "D:\Cfg\a.xml".
                    strXMLFullPath = strPath + strXMLFileName;
                }
            }
            catch (NullReferenceException)
            {
                throw new NullReferenceException(strErrOccurs);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return strXMLFullPath;
        }

        #region private functions
        /// <summary>
        /// Join all the connection string properties back to connString
        /// </summary>
        /// <param name="objDeconstructedConnStr">array of string which is the input param from previous function</param>
        /// <returns>Returns connection string which has been decrypted</returns>
        private String joinConnString(String[] objDeconstructedConnStr)
        {
            StringBuilder sbReturnStr = null;

            try
            {
                sbReturnStr = new StringBuilder();

                foreach (string str in objDeconstructedConnStr)
                {
                    if (str != "")
                    {
                        sbReturnStr.Append(str);
                        sbReturnStr.Append(";");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return sbReturnStr.ToString();
        }

        /// <summary>
        /// Decrypting username and password
        /// </summary>
        /// <param name="objSplit"></param>
        private void decryptUserPassword(String[] objSplit)
        {
            string strUsernameCheck = "user id=";
            string strPasswordCheck = "password=";
            RijndaelCrypto objRijndael = null;

            try
            {
                // Start decrypting username and password
                objRijndael = new RijndaelCrypto();

                for (int i = 0; i < objSplit.Length; i++)
                {
                    // Contains, not StartsWith, is used for the match, and the Substring below
                    // takes the value from a fixed offset of the trimmed segment, so the key must
                    // begin it, e.g. "User ID=xyz" or " User ID=xyz" gives the cipher text "xyz".
                    string strSegment = objSplit[i].Trim();
                    if (objSplit[i].ToLower().Contains(strUsernameCheck))
                    {
                        // The decrypted value is written back after a lower-case key, so "User
                        // ID=..." becomes "user id=<plain>".
                        strUsernameCheck += objRijndael.Decrypto(strSegment.Substring(strUsernameCheck.Length, 
                            strSegment.Length - strUsernameCheck.Length));
                        objSplit[i] = strUsernameCheck;
                    }
                    else if (objSplit[i].ToLower().Contains(strPasswordCheck))
                    {
                        strPasswordCheck += objRijndael.Decrypto(strSegment.Substring(strPasswordCheck.Length, 
                            strSegment.Length - strPasswordCheck.Length));
                        objSplit[i] = strPasswordCheck;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

    }
    
}
