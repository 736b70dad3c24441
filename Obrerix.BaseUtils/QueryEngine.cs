/*
 * Runs SQL text or stored procedures against SQL Server and returns the first result in the shape
 * the caller picks. Callers first queue parameters with AddParameters and AddOutputParameters,
 * then call ExecuteSQL or ExecuteStoredProc, which build the connection string either from
 * OtherConnString or through Common.GetConnString using the XML path, system name, node and
 * encryption flag set beforehand. Each execution opens and closes its own connection and, in its
 * finally block, empties the queued parameter lists, so parameters must be queued again before
 * every run. After a stored procedure with output parameters, its parameter collection is kept for
 * GetOutputParamValue, while InvokeConnOpen and InvokeConnClose manage one separate long-lived
 * connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Obrerix.BaseUtils
{
    /// <summary>
    /// Obrerix.BaseUtils.QueryEngine
    /// </summary>
	public class QueryEngine
	{
        #region Private variables
        /// <summary>
        /// XML config file path handed to Common.GetConnString; only null counts as unset, so an
        /// empty string gets past the checks here and fails later in the file-existence test inside
        /// GetXMLParam.
        /// </summary>
        private string mstrXMLPath;
        /// <summary>
        /// Parent element in the XML file under which the connection string node is looked up, e.g.
        /// system name MySystem reads
        /// &lt;MySystem&gt;&lt;ConnStr&gt;...&lt;/ConnStr&gt;&lt;/MySystem&gt;.
        /// </summary>
        private string mstrSystemName;
        /// <summary>
        /// When non-null, ExecuteSQL and ExecuteStoredProc use this string verbatim, skipping the
        /// XML lookup and any decryption; InvokeConnOpen does not look at it.
        /// </summary>
        private string mstrOtherDBConn;
        /// <summary>
        /// Row count of the first table from the last successful ExecuteSQL or ExecuteStoredProc; a
        /// run that fails leaves the previous count in place.
        /// </summary>
        private int mintRowCount;
        // Boolean value to indicates whether the connection string has been encrypted.
        // True = Yes
        // False = No
        private bool mblnIsEncrypted = true;
        /// <summary>
        /// Child element read under the system element; the default matches the node the
        /// two-argument GetConnString overload reads.
        /// </summary>
        private string mstrConnStrNode = "ConnStr";
        /// <summary>
        /// Scale for Decimal output parameters, where 0, the default, means scale 2.
        /// ClearVariableValue does not reset it, so a value set once carries over to every later
        /// call on this instance.
        /// </summary>
        private byte mbytDecimalScale;
        /// <summary>
        /// Input parameter names and values are kept as two parallel lists: entry i of one pairs
        /// with entry i of the other, which AddParameters keeps true by always adding to both.
        /// </summary>
        private ArrayList mobjParamName;
        private ArrayList mobjParamValue;
        /// <summary>
        /// Output parameter name, eDataType and size, also parallel by index; the type and size
        /// entries are read back with a cast and Convert.ToInt32 when the procedure runs.
        /// </summary>
        private ArrayList mobjOutParamName;
        private ArrayList mobjOutDataType;
        private ArrayList mobjOutSize;
        /// <summary>
        /// Parameters collection of the last stored-procedure command that had output parameters;
        /// it outlives the closed connection so GetOutputParamValue can read values after the call
        /// returns.
        /// </summary>
        private SqlParameterCollection mobjParamCol;
        /// <summary>
        /// Connection opened by InvokeConnOpen and closed by InvokeConnClose; ExecuteSQL and
        /// ExecuteStoredProc open their own and never use this one.
        /// </summary>
        private SqlConnection mobjCn;
        #endregion

        #region Public Property
        /// <summary>
        /// Set the xml configuration file path
        /// </summary>
        public string SetXMLPath
        { set { mstrXMLPath = value; } }

        /// <summary>
        /// Set the system name
        /// </summary>
        public string SetSystemName
        { set { mstrSystemName = value; } }

        /// <summary>
        /// Let other executable can access other database instead of the one in the XML config file.
        /// </summary>
        public string OtherConnString
        { set { mstrOtherDBConn = value; } }

        /// <summary>
        /// Total records that read from the SQL Server
        /// </summary>
        public int TotalRecords
        { get { return mintRowCount; } }

        /// <summary>
        /// Set to Y if the connection string has been encrypted.
        /// Default - Y
        /// </summary>
        public bool IsEncrypted
        { set { mblnIsEncrypted = value; } }

        /// <summary>
        /// Set the decimal scale
        /// </summary>
        public byte SetDecimalScale
        { set { mbytDecimalScale = value; } }

        /// <summary>
        /// Set the connection string node.
        /// </summary>
        public string ConnStringNode
        { set { mstrConnStrNode = value; } }
        #endregion

        #region Public functions
        /// <summary>
        /// Method to add the parameters for the query.
        /// </summary>
        /// <param name="strParamName">Parameter name</param>
        /// <param name="objParamValue">Parameter value</param>
        public void AddParameters(string strParamName, Object objParamValue)
        {
            // The lists are created lazily because ClearVariableValue sets them back to null after
            // every execution.
            if (mobjParamName == null)
            {
                mobjParamName = new ArrayList();
            }
            if (mobjParamValue == null)
            {
                mobjParamValue = new ArrayList();
            }
            // Duplicate names are not checked; each call adds another pair, and every pair is
            // later added to the command in the order queued.
            mobjParamName.Add(strParamName);
            mobjParamValue.Add(objParamValue);
        }

        /// <summary>
        /// Method to add the output parameters for the query.
        /// </summary>
        /// <param name="strParamName">Output parameter name</param>
        /// <param name="eDataType">Output parameter datatype</param>
        /// <param name="intParamSize">Output parameter size</param>
        public void AddOutputParameters(string strParamName, BaseEnum.eDataType eDataType, int intParamSize)
        {
            // Created on first use, like the input lists, and nulled again after each execution.
            if (mobjOutParamName == null)
            {
                mobjOutParamName = new ArrayList();
            }
            if (mobjOutDataType == null)
            {
                mobjOutDataType = new ArrayList();
            }
            if (mobjOutSize == null)
            {
                mobjOutSize = new ArrayList();
            }
            // The size is stored for every type but only Char, Varchar, Binary and NVarchar use
            // it; Decimal gets its precision and scale in ExecuteStoredProc instead.
            mobjOutParamName.Add(strParamName);
            mobjOutDataType.Add(eDataType);
            mobjOutSize.Add(intParamSize);
        }

        /// <summary>
        /// Method to enable developer to run their own SQL query string
        /// </summary>
        /// <param name="strSQLQuery">SQL query string</param>
        /// <param name="eReturnDataType">What return data type developer wanted to receive.
        /// DataSet - DataSet
        /// Dictionary - Dictionary
        /// SingleString - Single value (string)
        /// DataTable - DataTable
        /// </param>
        /// <returns>Dependent on the return value that developer wanted</returns>
        public Object ExecuteSQL(string strSQLQuery, BaseEnum.eReturnDataType eReturnDataType)
        {
            int i = 0;
            int intMethod2Counter = 0;
            string strConnString;
            string strValue = "";
            Common obCm = null;
            SqlConnection objCn = null;
            SqlCommand objCmd;
            SqlDataAdapter objAdtr;
            DataSet oDset = null;
            Dictionary<int, DataRow> objDict = null;
            DataTable objDtbl = null;

            try
            {
                // The XML route is taken only when OtherConnString was never set or was set to
                // null; the path and system name are required just for that route.
                if (mstrOtherDBConn == null)
                {
                    if (mstrXMLPath == null)
                    {
                        throw new Exception(MessageElement.strEmptyXmlPath);
                    }
                    if (mstrSystemName == null)
                    {
                        throw new Exception(MessageElement.strEmptySystemName);
                    }

                    try
                    {
                        // GetConnString reads the node named by mstrConnStrNode under the system
                        // element and, when mblnIsEncrypted is true, decrypts the user id and
                        // password segments before rejoining the segments with semicolons.
                        obCm = new Common();
                        strConnString = obCm.GetConnString(mstrXMLPath, mstrSystemName, mblnIsEncrypted, 
                            mstrConnStrNode);
                    }
                    catch (Exception ex)
                    {
                        // The new Exception keeps only the message, and the outer catch below
                        // wraps it once more the same way.
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        obCm = null;
                    }
                }
                else
                {
                    strConnString = mstrOtherDBConn;
                }

                // The connection is opened explicitly so the finally block below can close it
                // whatever happens afterwards.
                objCn = new SqlConnection();
                objCn.ConnectionString = strConnString;
                objCn.Open();

                objCmd = new SqlCommand();
                objCmd.Connection = objCn;
                objCmd.CommandText = strSQLQuery;
                objCmd.CommandType = CommandType.Text;

                // Both lists are created by AddParameters, so they are set or null together; the
                // loop pairs names and values by index. Output parameters queued with
                // AddOutputParameters are not attached to text commands and are discarded by
                // ClearVariableValue at the end.
                if (mobjParamName != null && mobjParamValue != null)
                {
                    for (i = 0; i <= mobjParamName.Count - 1; i++)
                    {
                        // AddWithValue infers the SQL type from the .NET value; a C# null is sent
                        // as no value at all, so callers pass DBNull.Value for SQL NULL.
                        objCmd.Parameters.AddWithValue(mobjParamName[i].ToString(), mobjParamValue[i]);
                    }
                }

                oDset = new DataSet("Query");
                objAdtr = new SqlDataAdapter();
                objAdtr.SelectCommand = objCmd;
                // Fill opens no connection of its own here because the connection is already open;
                // each result set becomes a table, and Tables[0] is the first one. A statement with
                // no result set gets an empty SearchResult table.
                objAdtr.Fill(oDset, "SearchResult");
                if (oDset.Tables.Count == 0) oDset.Tables.Add("SearchResult");

                // SingleString accepts exactly one row and one column: zero rows leaves strValue
                // at its initial value, while e.g. 2 rows by 1 column or 1 row by 3 columns throws
                // strSingleVal.
                if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
                {
                    if (oDset.Tables[0].Rows.Count != 0)
                    {
                        // If there are more than 1 row in table or more than 1 column in table.
                        if (oDset.Tables[0].Rows.Count > 1 || oDset.Tables[0].Columns.Count > 1)
                        {
                            throw new Exception(MessageElement.strSingleVal);
                        }
                        else
                        {
                            // A NULL cell is DBNull, whose ToString gives an empty string, so a
                            // NULL value and zero rows return the same result.
                            strValue = oDset.Tables[0].Rows[0][0].ToString();
                        }
                    }
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
                {
                    // Keys run 0, 1, 2 in row order, e.g. three rows give keys 0 to 2; the values
                    // are the DataRow objects of the DataSet's first table, not copies.
                    objDict = new Dictionary<int, DataRow>();

                    foreach (DataRow oDrow in oDset.Tables[0].Rows)
                    {
                        objDict.Add(intMethod2Counter, oDrow);
                        intMethod2Counter = intMethod2Counter + 1;
                    }
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.DataTable)
                {
                    // Copy duplicates schema and rows, giving a table that is not attached to
                    // oDset.
                    objDtbl = oDset.Tables[0].Copy();
                }

                // Set only after the shape-specific work succeeds, so a SingleString rejection
                // leaves the previous count.
                mintRowCount = oDset.Tables[0].Rows.Count;

                // DataSet returns every table Fill produced, while the other shapes use only
                // Tables[0]. A value outside the four members matches no branch above and falls to
                // the final else, returning null.
                if (eReturnDataType == BaseEnum.eReturnDataType.DataSet)
                {
                    return oDset;
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
                {
                    oDset = null;
                    return strValue;
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
                {
                    oDset = null;
                    return objDict;
                }
                else
                {
                    oDset = null;
                    return objDtbl;
                }
            }
            catch (SqlException)
            {
                // SqlException is rethrown unchanged so callers keep its error details; every
                // other exception becomes a plain Exception carrying only the message.
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // objCn is null only when the failure came before the connection object was
                // created, e.g. a missing XML path or system name.
                if (objCn != null)
                {
                    objCn.Close();
                }
                // Clearing runs on success and failure alike, so queued parameters never leak into
                // the next call; mobjParamCol, the decimal scale and the connection settings are
                // left as they were.
                ClearVariableValue();

                objCn = null;
                objCmd = null;
                objAdtr = null;
            }
        }

        /// <summary>
        /// Method to perform the Stored Procedure
        /// </summary>
        /// <param name="strStoredProcName">Stored Procedure name</param>
        /// <param name="eReturnDataType">What return data type developer wanted to receive.</param>
        /// <returns>Dependent on the return value that developer wanted</returns>
        public Object ExecuteStoredProc(String strStoredProcName, BaseEnum.eReturnDataType eReturnDataType)
        {
            int i = 0;
            int intMethod2Counter = 0;
            string strConnString = "";
            string strValue = "";
            Common obCm = null;
            SqlConnection objCn = null;
            SqlCommand objCmd;
            SqlParameter objParam;
            SqlDataAdapter objAdtr;
            DataSet oDset = null;
            Dictionary<int, DataRow> objDict = null;
            DataTable objDtbl = null;
            try
            {
                // Same connection-string choice as ExecuteSQL, with the stored-procedure variants
                // of the error messages.
                if (mstrOtherDBConn == null)
                {
                    if (mstrXMLPath == null)
                    {
                        throw new Exception(MessageElement.strEmptyXmlPathSP);
                    }
                    if (mstrSystemName == null)
                    {
                        throw new Exception(MessageElement.strEmptySystemNameSP);
                    }

                    try
                    {
                        obCm = new Common();
                        strConnString = obCm.GetConnString(mstrXMLPath, mstrSystemName, 
                            mblnIsEncrypted, mstrConnStrNode);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        obCm = null;
                    }
                }
                else
                {
                    strConnString = mstrOtherDBConn;
                }

                objCn = new SqlConnection();
                objCn.ConnectionString = strConnString;
                objCn.Open();

                objCmd = new SqlCommand();
                objCmd.Connection = objCn;
                objCmd.CommandText = strStoredProcName;
                // With CommandType.StoredProcedure the command text is the procedure name and
                // parameters are bound by name.
                objCmd.CommandType = CommandType.StoredProcedure;

                if (mobjParamName != null && mobjParamValue != null)
                {
                    for (i = 0; i <= mobjParamName.Count - 1; i++)
                    {
                        objCmd.Parameters.AddWithValue(mobjParamName[i].ToString(), mobjParamValue[i]);
                    }
                }

                // All three output lists are filled together by AddOutputParameters, so they are
                // null or set as a group.
                if (mobjOutParamName != null && mobjOutDataType != null && mobjOutSize != null)
                {
                    for (i = 0; i <= mobjOutParamName.Count - 1; i++)
                    {
                        objParam = new SqlParameter();
                        objParam.ParameterName = mobjOutParamName[i].ToString();
                        objParam.Direction = ParameterDirection.Output;

                        // Every eDataType member has a case; any other value cast to the enum
                        // matches none, leaving the parameter's type at its default and its Size
                        // unset.
                        switch ((BaseEnum.eDataType)mobjOutDataType[i])
                        {
                            case BaseEnum.eDataType.Char:
                                objParam.SqlDbType = SqlDbType.Char;
                                // Size bounds the length of the returned value; it is stored boxed
                                // in an ArrayList, hence Convert.ToInt32.
                                objParam.Size = Convert.ToInt32(mobjOutSize[i]);
                                break;
                            case BaseEnum.eDataType.Varchar:
                                objParam.SqlDbType = SqlDbType.VarChar;
                                objParam.Size = Convert.ToInt32(mobjOutSize[i]);
                                break;
                            case BaseEnum.eDataType.Decimal:
                                objParam.SqlDbType = SqlDbType.Decimal;
                                // Precision is fixed at 18; e.g. SetDecimalScale = 4 gives
                                // decimal(18,4), while leaving it at 0 gives decimal(18,2).
                                objParam.Precision = 18;
                                if (mbytDecimalScale > 0)
                                {
                                    objParam.Scale = mbytDecimalScale;
                                }
                                else
                                {
                                    objParam.Scale = 2;
                                }
                                break;
                            case BaseEnum.eDataType.Integer:
                                objParam.SqlDbType = SqlDbType.Int;
                                break;
                            case BaseEnum.eDataType.DateTime:
                                objParam.SqlDbType = SqlDbType.DateTime;
                                break;
                            case BaseEnum.eDataType.Bit:
                                objParam.SqlDbType = SqlDbType.Bit;
                                break;
                            case BaseEnum.eDataType.Date:
                                objParam.SqlDbType = SqlDbType.Date;
                                break;
                            case BaseEnum.eDataType.Money:
                                objParam.SqlDbType = SqlDbType.Money;
                                break;
                            case BaseEnum.eDataType.Binary:
                                objParam.SqlDbType = SqlDbType.Binary;
                                objParam.Size = Convert.ToInt32(mobjOutSize[i]);
                                break;
                            case BaseEnum.eDataType.Bigint:
                                objParam.SqlDbType = SqlDbType.BigInt;
                                break;
                            case BaseEnum.eDataType.NVarchar:
                                objParam.SqlDbType = SqlDbType.NVarChar;
                                objParam.Size = Convert.ToInt32(mobjOutSize[i]);
                                break;
                            case BaseEnum.eDataType.Time:
                                objParam.SqlDbType = SqlDbType.Time;
                                break;
                            case BaseEnum.eDataType.Smallint:
                                objParam.SqlDbType = SqlDbType.SmallInt;
                                break;
                            case BaseEnum.eDataType.Tinyint:
                                objParam.SqlDbType = SqlDbType.TinyInt;
                                break;
                            case BaseEnum.eDataType.Float:
                                objParam.SqlDbType = SqlDbType.Float;
                                break;
                        }

                        // Output parameters are added after the input ones, so the collection
                        // holds both kinds.
                        objCmd.Parameters.Add(objParam);
                    }
                }

                oDset = new DataSet("Query");
                objAdtr = new SqlDataAdapter();
                objAdtr.SelectCommand = objCmd;
                objAdtr.Fill(oDset, "SearchResult");
                // A procedure with no result set, e.g. one that only sets output parameters, gets
                // an empty SearchResult table.
                if (oDset.Tables.Count == 0) oDset.Tables.Add("SearchResult");

                if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
                {
                    if (oDset.Tables[0].Rows.Count != 0)
                    {
                        // If there are more than 1 row in table or more than 1 column in table.
                        if (oDset.Tables[0].Rows.Count > 1 || oDset.Tables[0].Columns.Count > 1)
                        {
                            throw new Exception(MessageElement.strSingleValSP);
                        }
                        else
                        {
                            strValue = oDset.Tables[0].Rows[0][0].ToString();
                        }
                    }
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
                {
                    objDict = new Dictionary<int, DataRow>();

                    foreach (DataRow oDrow in oDset.Tables[0].Rows)
                    {
                        objDict.Add(intMethod2Counter, oDrow);
                        intMethod2Counter = intMethod2Counter + 1;
                    }
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.DataTable)
                {
                    objDtbl = oDset.Tables[0].Copy();
                }

                // Output values are kept only when output parameters were added; they are read
                // later through GetOutputParamValue. A call without them drops earlier ones.
                if (mobjOutParamName != null && mobjOutDataType != null && mobjOutSize != null)
                {
                    // The saved collection also holds the input parameters, so GetOutputParamValue
                    // can return an input value by name too; output values are filled once Fill
                    // has finished reading.
                    mobjParamCol = objCmd.Parameters;
                }
                else
                {
                    mobjParamCol = null;
                }

                mintRowCount = oDset.Tables[0].Rows.Count;

                if (eReturnDataType == BaseEnum.eReturnDataType.DataSet)
                {
                    return oDset;
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
                {
                    oDset = null;
                    return strValue;
                }
                else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
                {
                    oDset = null;
                    return objDict;
                }
                else
                {
                    oDset = null;
                    return objDtbl;
                }
            }
            catch (SqlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (objCn != null)
                {
                    objCn.Close();
                }
                // Runs after mobjParamCol was saved, so dropping the name lists does not affect
                // GetOutputParamValue.
                ClearVariableValue();

                objCn = null;
                objCmd = null;
                objAdtr = null;
                objParam = null;
            }
        }

        /// <summary>
        /// Only able to get the value from the output parameter in stored procedure.
        /// </summary>
        /// <param name="strParamName">Parameter name</param>
        /// <returns>Returns the value in the output parameter in stored procedure</returns>
        public Object GetOutputParamValue(string strParamName)
        {
            // mobjParamCol is null before any stored procedure with output parameters has run, and
            // again after one that had none.
            if (mobjParamCol == null || mobjParamCol.Count == 0)
            {
                throw new Exception(MessageElement.strEmptyOutParamVal);
            }
            else
            {
                // Contains matches by parameter name, so the name is passed as it was added,
                // including its @ prefix if one was used.
                if (!(mobjParamCol.Contains(strParamName)))
                {
                    throw new Exception(MessageElement.strInvalidOutputParam.Replace("@strParamName", 
                        strParamName));
                }
                else
                {
                    // A SQL NULL returned through an output parameter comes back as DBNull.Value,
                    // not null.
                    return mobjParamCol[strParamName].Value;
                }
            }
        }
        #endregion

        #region Private functions
        /// <summary>
        /// To clear the variable value in class level
        /// </summary>
        private void ClearVariableValue()
        {
            // Input and output lists are dropped together; mobjParamCol, mobjCn, the connection
            // settings and the row count are kept.
            mobjParamName = null;
            mobjParamValue = null;
            mobjOutParamName = null;
            mobjOutDataType = null;
            mobjOutSize = null;
        }
        #endregion

        /// <summary>
        /// Opens a connection built from the XML settings only, ignoring OtherConnString, stores it
        /// in mobjCn and returns that same object to the caller; InvokeConnClose closes it.
        /// </summary>
        public SqlConnection InvokeConnOpen()
        {
            if (mstrXMLPath == null)
            {
                throw new Exception(MessageElement.strEmptyXmlPathBeginTrn);
            }

            if (mstrSystemName == null)
            {
                throw new Exception(MessageElement.strEmptySysNameBeginTrn);
            }

            Common oCommon = null;
            try
            {
                oCommon = new Common();
                String strConnStr = oCommon.GetConnString(mstrXMLPath, mstrSystemName, 
                    mblnIsEncrypted, mstrConnStrNode);
                // Each call makes a new connection and overwrites mobjCn, so InvokeConnClose
                // closes only the most recent one.
                mobjCn = new SqlConnection();
                mobjCn.ConnectionString = strConnStr;

                mobjCn.Open();
            }
            catch (SqlException)
            {
                // If Open fails, mobjCn already refers to the unopened connection and stays set.
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                oCommon = null;
            }
            return mobjCn;
        }
        /// <summary>
        /// Requires a prior successful InvokeConnOpen: with mobjCn null, the Close call throws
        /// NullReferenceException, and since the field is nulled afterwards, a second call throws
        /// too.
        /// </summary>
        public void InvokeConnClose()
        {
            mobjCn.Close();
            mobjCn = null;
        }
	}
}
