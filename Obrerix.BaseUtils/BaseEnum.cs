/*
 * Holds the enums the other classes pass around: eAppsType chooses the web or Windows error text
 * in Common.GetXMLConfigPath, eDataType is mapped to a SqlDbType for stored-procedure output
 * parameters, and eReturnDataType picks the shape QueryEngine returns.
 */
using System;
using System.Collections.Generic;

namespace Obrerix.BaseUtils
{
    /// <summary>
    /// To store all the enum value
    /// </summary>
	public class BaseEnum
	{
        public enum eAppsType
        {
            WebApplication = 1,
            WinFormApplication = 2
        }

        public enum eLoginAction
        {
            Successful = 1,
            Failed = 2,
            Logout = 3
        }

        /// <summary>
        /// Values start at 1. Of these members, only Char, Varchar, Binary and NVarchar get a Size
        /// in ExecuteStoredProc.
        /// </summary>
        public enum eDataType
        {
            Integer = 1,
            Decimal = 2,
            Varchar = 3,
            Char = 4,
            DateTime = 5,
            Bit = 6,
            Date = 7,
            Money = 8,
            Binary = 9,
            Bigint = 10,
            NVarchar = 11,
            Time = 12,
            Smallint = 13,
            Tinyint = 14,
            Float = 15
        }

        public enum eReturnDataType
        {
            DataSet = 1,
            Dictionary = 2,
            SingleString = 3,
            DataTable = 4
        }
    }
}
