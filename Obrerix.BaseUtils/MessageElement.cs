/*
 * Holds the fixed error texts that Common and QueryEngine throw as plain Exception messages, one
 * constant per failure case. Each public message is joined from private name and number constants
 * lower down, so a class name, method name or number is changed in one place. Common.GetConnString
 * and QueryEngine rewrap failures as new Exception(ex.Message), so these texts reach the caller
 * unchanged through several layers. Two kinds of placeholder, [AppKey] and @strParamName, are
 * filled with String.Replace by GetXMLConfigPath and GetOutputParamValue before throwing. Being
 * const, each text is copied into any assembly that references it, so such assemblies keep the old
 * text until they are rebuilt.
 */
using System;

namespace Obrerix.BaseUtils
{
    /// <summary>
    /// Error texts shown by this library. Each one is "[number] class.method: text", built at
    /// compile time from the constants below; numbers start with 1 for Common, 2 for QueryEngine
    /// and 3 for DBEngine.
    /// </summary>
    public class MessageElement
    {
        #region Common System Error Messages
        /// <summary>
        /// Thrown by GetRegistryItem for any failure inside its try, such as a missing subkey or
        /// value, in place of the original exception.
        /// </summary>
        public const string strInvalidRegPathKey = "[" + strErrNum_GetRegistryItem + "] " +
            strCommonNode + "." + strGetRegistryItem + ": Invalid Registry Path or Registry Key. " + strContact;
        /// <summary>
        /// Raised by both GetXMLParam overloads when File.Exists returns false for the path, before
        /// any parsing; an empty XML path set on QueryEngine ends here rather than at
        /// strEmptyXmlPath.
        /// </summary>
        public const string strInvalidXMLPath = "[" + strErrNum_GetXMLParam_1 + "] " +
            strCommonNode + "." + strGetXMLParam + ": Invalid XML File Path or the URL that containing XML document is invalid. " + strContact;
        /// <summary>
        /// Raised by the one-tag GetXMLParam when no element has the name. It shares number
        /// 1000000003 with the parent-tag message below, so only the text tells the two apart.
        /// </summary>
        public const string strInvalidNodeName = "[" + strErrNum_GetXMLParam_2 + "] " +
            strCommonNode + "." + strGetXMLParam + ": Invalid XML Tag Name. " + strContact;

        /// <summary>
        /// Because GetConnString passes the system name as the parent tag, a system name missing
        /// from the XML file surfaces as this message.
        /// </summary>
        public const string strInvalidParentTag = "[" + strErrNum_GetXMLParam_2 + "] " +
            strCommonNode + "." + strGetXMLParam + ": Invalid XML Parent Tag Name. " + strContact;
        /// <summary>
        /// Raised when the first parent element has no child of that name, e.g. a ConnStringNode
        /// value that the system's section lacks.
        /// </summary>
        public const string strInvalidChildTag = "[" + strErrNum_GetXMLParam_3 + "] " +
            strCommonNode + "." + strGetXMLParam + ": Invalid XML Child Tag Name. " + strContact;

        /// <summary>
        /// "[AppKey]" is replaced with the missing key name by GetXMLConfigPath, so the placeholder
        /// text must stay exactly as it is.
        /// </summary>
        public const string strInvalidKeyWeb = "[" + strErrNum_strGetXMLConfigPath_1 + "] " +
            strCommonNode + "." + strGetXMLConfigPath + ": Could not find [AppKey] appSettings key in application web.config. " + strContact;
        /// <summary>
        /// Used for every eAppsType other than WebApplication, both when GeneralXMLPath is missing
        /// and when the file-name key is missing.
        /// </summary>
        public const string strInvalidKeyWin = "[" + strErrNum_strGetXMLConfigPath_2 + "] " +
            strCommonNode + "." + strGetXMLConfigPath + ": Could not find [AppKey] appSettings key in application app.config. " + strContact;
        #endregion

        #region QueryEngine System Error Messages
        /// <summary>
        /// Checked only for null, and only when OtherConnString is unset; a connection string given
        /// there skips this check.
        /// </summary>
        public const string strEmptyXmlPath = "[" + strErrNum_ExecuteSQL_1 + "] " +
            strQueryEngineNode + "." + strExecuteSQL + ": XML Path is empty, please provides correct XML path. " + strContact;
        public const string strEmptySystemName = "[" + strErrNum_ExecuteSQL_2 + "] " +
            strQueryEngineNode + "." + strExecuteSQL + ": System Name is empty, please provides correct System Name that configured in XML configuration file. " + strContact;
        /// <summary>
        /// Raised for SingleString when the first result has more than one row or column, e.g. 2
        /// rows by 1 column; unlike most messages it has no contact text.
        /// </summary>
        public const string strSingleVal = "[" + strErrNum_ExecuteSQL_3 + "] " +
            strQueryEngineNode + "." + strExecuteSQL + ": Unable to return multiple columns/rows in single value return type. Please check your SQL query string.";

        /// <summary>
        /// The stored-procedure copies below mirror the ExecuteSQL checks with their own numbers,
        /// 2000000004 to 2000000006.
        /// </summary>
        public const string strEmptyXmlPathSP = "[" + strErrNum_ExecuteStoredProc_1 + "] " +
            strQueryEngineNode + "." + strExecuteStoredProc + ": XML Path is empty, please provides correct XML path. " + strContact;
        public const string strEmptySystemNameSP = "[" + strErrNum_ExecuteStoredProc_2 + "] " +
            strQueryEngineNode + "." + strExecuteStoredProc + ": System Name is empty, please provides correct System Name that configured in XML configuration file. " + strContact;
        public const string strSingleValSP = "[" + strErrNum_ExecuteStoredProc_3 + "] " +
            strQueryEngineNode + "." + strExecuteStoredProc + ": Unable to return multiple columns/rows in single value return type. Please check your Stored Procedures.";

        /// <summary>
        /// Raised when no output parameters were kept, i.e. no ExecuteStoredProc has run on the
        /// instance or the last one added none.
        /// </summary>
        public const string strEmptyOutParamVal = "[" + strErrNum_GetOutputParamValue_1 + "] " +
            strQueryEngineNode + "." + strGetOutputParamValue + ": " + strEmptyOutputParam;
        public const string strInvalidOutputParam = "[" + strErrNum_GetOutputParamValue_2 + "] " +
            strQueryEngineNode + "." + strGetOutputParamValue + ": " + strOutputParamNotExist;
        #endregion

        #region DBEngine system Error Messages
        /// <summary>
        /// These texts name DBEngine.BeginTrans, and QueryEngine.InvokeConnOpen also uses them.
        /// </summary>
        public const string strEmptyXmlPathBeginTrn = "[" + strErrNum_BeginTrans_1 + "] " +
            strDBEngineNode + "." + strBeginTrans + ": XML Path is empty, please provides correct XML path. " + strContact;
        /// <summary>
        /// Also raised by InvokeConnOpen, which checks only for null.
        /// </summary>
        public const string strEmptySysNameBeginTrn = "[" + strErrNum_BeginTrans_2 + "] " +
            strDBEngineNode + "." + strBeginTrans + ": System Name is empty, please provides correct System Name that configured in XML configuration file. " + strContact;

        public const string strEmptyXmlPathSeqNo = "[" + strErrNum_GetMaxSeqNo_1 + "] " +
            strDBEngineNode + "." + strGetMaxSeqNo + ": XML Path is empty, please provides correct XML path. " + strContact;
        public const string strEmptySysNameSeqNo = "[" + strErrNum_GetMaxSeqNo_2 + "] " +
            strDBEngineNode + "." + strGetMaxSeqNo + ": System Name is empty, please provides correct System Name that configured in XML configuration file. " + strContact;

        public const string strEmptyOutParam = "[" + strErrNum_GetOutputParamVal_1 + "] " +
            strDBEngineNode + "." + strGetOutputParamVal + ": " + strEmptyOutputParam;
        public const string strInvalidOutParamVal = "[" + strErrNum_GetOutputParamVal_2 + "] " +
            strDBEngineNode + "." + strGetOutputParamVal + ": " + strOutputParamNotExist;

        public const string strReturnSingleVal = "[" + strErrNum_RetrieveBySQL + "] " +
            strDBEngineNode + "." + strRetriveBySQL + ": Unable to return multiple columns/rows in single value return type. Please check your SQL query string.";
        public const string strReturnSingleValSP = "[" + strErrNum_RetrieveByStoredProc + "] " +
            strDBEngineNode + "." + strRetriveByStoredProc + ": Unable to return multiple columns/rows in single value return type. Please check your Stored Procedures.";
        #endregion

        #region String Variables Declaration
        /// <summary>
        /// These constants are private and exist only to build the public messages above.
        /// </summary>
        const string strContact = "Please contact administrator for the errors.";
        /// <summary>
        /// Shared by the QueryEngine and DBEngine empty-output messages.
        /// </summary>
        const string strEmptyOutputParam = "There is no output parameter in the output parameter collection.";
        const string strOutputParamNotExist = "An SqlParameter with ParameterName @strParamName is not contained by this SqlParameterCollection.";

        #region Common Class
        /// <summary>
        /// Forms the class part of every Common message, matching the namespace and class the
        /// methods live in.
        /// </summary>
        const string strCommonNode = "Obrerix.BaseUtils.Common";
        const string strGetRegistryItem = "GetRegistryItem";
        const string strGetXMLParam = "GetXMLParam";
        const string strGetXMLConfigPath = "GetXMLConfigPath";
        #endregion

        #region QueryEngine Class
        const string strQueryEngineNode = "Obrerix.BaseUtils.QueryEngine";
        const string strExecuteSQL = "ExecuteSQL";
        const string strExecuteStoredProc = "ExecuteStoredProc";
        const string strGetOutputParamValue = "GetOutputParamValue";
        #endregion

        #region DBEngine Class
        /// <summary>
        /// Names the Obrerix.DBUtils namespace, not this library's, so these messages point to
        /// DBEngine.
        /// </summary>
        const string strDBEngineNode = "Obrerix.DBUtils.DBEngine";
        const string strBeginTrans = "BeginTrans";
        const string strGetMaxSeqNo = "GetMaxSeqNo";
        /// <summary>
        /// Same text as strGetOutputParamValue, so both engines' output messages name the same
        /// method and only the 2 or 3 leading digit of the number tells them apart.
        /// </summary>
        const string strGetOutputParamVal = "GetOutputParamValue";
        const string strRetriveBySQL = "RetriveBySQL";
        const string strRetriveByStoredProc = "RetriveByStoredProc";
        #endregion
        #endregion

        #region Error Numbering Declaration

        #region Common Class
        /// <summary>
        /// Numbers are kept as strings because they are only placed inside the message text.
        /// </summary>
        const string strErrNum_GetRegistryItem = "1000000001";

        /// <summary>
        /// 1000000002 is the missing file, 1000000003 the missing tag or parent tag, 1000000004 the
        /// missing child tag.
        /// </summary>
        const string strErrNum_GetXMLParam_1 = "1000000002";
        const string strErrNum_GetXMLParam_2 = "1000000003";
        const string strErrNum_GetXMLParam_3 = "1000000004";

        /// <summary>
        /// 1000000005 goes with the web.config text and 1000000006 with the app.config text.
        /// </summary>
        const string strErrNum_strGetXMLConfigPath_1 = "1000000005";
        const string strErrNum_strGetXMLConfigPath_2 = "1000000006";
        #endregion

        #region QueryEngine Class
        /// <summary>
        /// 2000000001 to 2000000003 map to empty path, empty system name and too many values for
        /// ExecuteSQL.
        /// </summary>
        const string strErrNum_ExecuteSQL_1 = "2000000001";
        const string strErrNum_ExecuteSQL_2 = "2000000002";
        const string strErrNum_ExecuteSQL_3 = "2000000003";

        const string strErrNum_ExecuteStoredProc_1 = "2000000004";
        const string strErrNum_ExecuteStoredProc_2 = "2000000005";
        const string strErrNum_ExecuteStoredProc_3 = "2000000006";

        /// <summary>
        /// 2000000007 is the empty collection and 2000000008 the unknown parameter name.
        /// </summary>
        const string strErrNum_GetOutputParamValue_1 = "2000000007";
        const string strErrNum_GetOutputParamValue_2 = "2000000008";
        #endregion

        #region DBEngine Class
        /// <summary>
        /// DBEngine numbers run from 3000000001 to 3000000008 across the following pairs and
        /// singles.
        /// </summary>
        const string strErrNum_BeginTrans_1 = "3000000001";
        const string strErrNum_BeginTrans_2 = "3000000002";

        const string strErrNum_GetMaxSeqNo_1 = "3000000003";
        const string strErrNum_GetMaxSeqNo_2 = "3000000004";

        const string strErrNum_GetOutputParamVal_1 = "3000000005";
        const string strErrNum_GetOutputParamVal_2 = "3000000006";

        const string strErrNum_RetrieveBySQL = "3000000007";
        const string strErrNum_RetrieveByStoredProc = "3000000008";
        #endregion

        #endregion
    }
}
