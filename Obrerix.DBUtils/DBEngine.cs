namespace Obrerix.DBUtils
{
  using System;
  using System.Collections.Generic;
  using System.Collections;
  using System.Data;
  using System.Data.SqlClient;
  using Obrerix.BaseUtils;
  /// <summary>
  /// One instance carries one connection, one transaction and one command at a time. Call
  /// BeginTrans before any execute or retrieve method, because those methods use mobjCmd and mobjCn
  /// without checking for null. Parameters queued with AddParameters and AddOutputParameters are
  /// used by the next execute or retrieve call and then discarded.
  /// </summary>
  public class DBEngine
  {

    //Indicates whether use the encrypted connection string or not.
    private Boolean mblnIsEncrypted = true;

    //Indicates the node name.
    private string mstrConnStrNode = "ConnStr";

    //Declare string variable for xml path
    private string mstrXMLPath;

    //Declare string variable for xml system name
    private string mstrSystemName;

    //Declare string variable for different connection
    private string mstrOtherDBConn;

    //Declare an int variable for caching the affected record(s)
    private int mintAffectedRecord;

    //Declare a byte variable for caching the decimal scale(s)
    private byte mbytDecimalScale;

    //Declare a arraylist variable for caching the parameters
    private ArrayList marrParamName;

    //Declare a arraylist variable for caching the parameters
    private ArrayList marrParamValue;

    //Declare a arraylist variable for caching the output parameters
    private ArrayList marrOutParamName;

    //Declare a arraylist variable for caching the output parameters
    private ArrayList marrOutDataType;

    //Declare a arraylist variable for caching the output parameters
    private ArrayList marrOutParamSize;

    //Declare a SQLConnection variable
    private SqlConnection mobjCn;

    //Declare a SQLCommand object variable
    private SqlCommand mobjCmd;

    //Declare a SQLTransaction object variable
    private SqlTransaction mobjTrn;

    //Declare a SQLParameterCollection object variable
    private SqlParameterCollection mobjParamCol;

    //Set the XML path under Properties
    public string SetXMLPath
    {
      set
      {
        this.mstrXMLPath = value;
      }
    }


    //Set the system name in the XML configuration files
    public string SetSystemName
    {
      set
      {
        this.mstrSystemName = value;
      }
    }


    //Set the connection string
    public string OtherConnString
    {
      set
      {
        this.mstrOtherDBConn = value;
      }
    }


    //Indicates whether use the encrypted connection string or not.
    public Boolean IsEncrypted
    {
      set
      {
        this.mblnIsEncrypted = value;
      }
    }

    // Indicates the node name.
    public string ConnStringNode
    {
      set
      {
        this.mstrConnStrNode = value;
      }
    }

    //Get the affected record(s)
    public int GetAffectedRecord
    {
      get
      {
        return this.mintAffectedRecord;
      }
    }

    //Set the decimal scale(s) for the output parameter
    public byte SetDecimalScale
    {
      set
      {
        this.mbytDecimalScale = value;
      }
    }

    /// <summary>
    /// Add a new SQL parameter for append into the SQL query string
    /// </summary>
    /// <param name="strParamName">Indicates the name of parameter</param>
    /// <param name="objParamValue">Indicates the value of parameter</param>
    public void AddParameters(string strParamName, object objParamValue)
    {
      // Every parameter call resets the affected-record count, so GetAffectedRecord should be read
      // before queuing parameters for the next call.
      this.mintAffectedRecord = 0;

      if (this.marrParamName == null)
      {
        this.marrParamName = new ArrayList();
      }
      if (this.marrParamValue == null)
      {
        this.marrParamValue = new ArrayList();
      }
      //Cached the parameters for later use
      this.marrParamName.Add(strParamName);
      this.marrParamValue.Add(objParamValue);
    }
    /// <summary>
    /// Add a new SQL output parameter to stored procedure
    /// </summary>
    /// <param name="strParamName">Indicates the name of parameter</param>
    /// <param name="sqlDBType">Indicates the SQL Data Type of parameter</param>
    /// <param name="intParamSize">Indicates the size of parameter</param>
    public void AddOutputParameters(string strParamName, BaseEnum.eDataType sqlDBType, int intParamSize)
    {
      this.mintAffectedRecord = 0;

      if (this.marrOutParamName == null)
      {
        this.marrOutParamName = new ArrayList();
      }
      if (this.marrOutDataType == null)
      {
        this.marrOutDataType = new ArrayList();
      }
      if (this.marrOutParamSize == null)
      {
        this.marrOutParamSize = new ArrayList();
      }
      //Cached the output parameters and ready to used later
      this.marrOutParamName.Add(strParamName);
      this.marrOutDataType.Add(sqlDBType);
      this.marrOutParamSize.Add(intParamSize);
    }

    /// <summary>
    /// Get the output parameter value from stored produre or SQL Execution
    /// </summary>
    /// <param name="strParamName">Indicates the name of parameter that want to get the value from parameter collection</param>    
    /// <returns>Return the value from output parameter</returns>
    public object GetOutputParamValue(string strParamName)
    {
      this.mintAffectedRecord = 0;

      // This throws unless a stored procedure with output parameters has run since BeginTrans.
      if (mobjParamCol == null || this.mobjParamCol.Count == 0)
      {
        throw new Exception(MessageElement.strEmptyOutParam);
      }

      if (this.mobjParamCol.Contains(strParamName) == false)
      {
        // The lookup uses the name exactly as it was given to AddOutputParameters.
        throw new Exception(MessageElement.strInvalidOutParamVal.Replace("@strParamName", strParamName));
      }
      return this.mobjParamCol[strParamName].Value;
    }

    /// <summary>
    /// Begin the SQL Transaction
    /// </summary>
    public void BeginTrans()
    {
      this.mintAffectedRecord = 0;

      String strConn;

      // A connection string set through OtherConnString takes precedence. In that case the XML
      // path and system name are never read or checked.
      if (this.mstrOtherDBConn == null)
      {
        if (this.mstrXMLPath == null)
        {
          throw new Exception(MessageElement.strEmptyXmlPathBeginTrn);
        }

        if (this.mstrSystemName == null)
        {
          throw new Exception(MessageElement.strEmptySysNameBeginTrn);
        }

        Common objCommon = null;

        try
        {
          objCommon = new Common();
          // The XML path, system name, encryption flag and node name are all passed on as they
          // are. The defaults are encryption on and the node "ConnStr".
          strConn = objCommon.GetConnString(this.mstrXMLPath, this.mstrSystemName, this.mblnIsEncrypted, this.mstrConnStrNode);  // Connection String is encrypted / unencrypted
        }
        catch (Exception err)
        {
          // Only the message of the configuration error reaches the caller. The original exception
          // type and stack trace are not passed on.
          throw new Exception(err.Message);
        }
        finally
        {
          objCommon = null;
        }
      }
      else
      {
        strConn = this.mstrOtherDBConn;
      }

      this.mobjCn = new SqlConnection();
      this.mobjCn.ConnectionString = strConn;
      this.mobjCn.Open();

      // The transaction starts as soon as the connection opens, and the command is bound to it.
      // Every statement therefore runs inside this one transaction until EndTrans or Rollback.
      this.mobjTrn = this.mobjCn.BeginTransaction();

      this.mobjCmd = mobjCn.CreateCommand();
      this.mobjCmd.Transaction = this.mobjTrn;

    }

    /// <summary>
    /// End the SQL Transaction and commit all changes
    /// </summary>
    public void EndTrans()
    {
      // Commit must come before Close. After EndTrans all handles are null, so BeginTrans must be
      // called before further work.
      this.mobjTrn.Commit();
      this.mobjCn.Close();

      //Release an object
      this.mintAffectedRecord = 0;
      this.mobjCn = null;
      this.mobjCmd = null;
      this.mobjTrn = null;
    }

    /// <summary>
    /// Rollback the SQL Transaction and revert all changes
    /// </summary>
    public void Rollback()
    {
      // Like EndTrans, Rollback closes the connection and drops every handle, so BeginTrans must be
      // called before further work. Without a transaction it only resets the affected-record count.
      if (this.mobjTrn != null)
      {
        this.mobjTrn.Rollback();
        this.mobjCn.Close();
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;
      }
      else
      {
        this.mintAffectedRecord = 0;
      }
    }

    /// <summary>
    /// Execute the SQL statement
    /// </summary>
    /// <param name="strSQLQuery">SQL-statement to be executed</param>    
    /// <returns>true if SQL Execution was Successful.</returns>    
    public Boolean ExecuteSQL(String strSQLQuery)
    {
      try
      {
        this.mobjCmd.CommandText = strSQLQuery;
        this.mobjCmd.CommandType = CommandType.Text;

        //Clear the parameter in the command
        if (this.mobjCmd.Parameters.Count > 0)
        {
          this.mobjCmd.Parameters.Clear();
        }

        // Names and values are paired by index. AddParameters always adds to both lists together,
        // so their counts stay equal.
        if (this.marrParamName != null && this.marrParamValue != null)
        {
          /*
           Bind the Parameter to the command
               */
          for (int i = 0; i <= (this.marrParamName.Count - 1); i++)
          {
            this.mobjCmd.Parameters.AddWithValue(this.marrParamName[i].ToString(), this.marrParamValue[i]);
          }
        }

        // The count is stored before the parameters are cleared, and GetAffectedRecord returns it.
        this.mintAffectedRecord = this.mobjCmd.ExecuteNonQuery();
        this.mobjCmd.Parameters.Clear();

        //Clear the parameter in the common class
        ClearVariableValue();

        //Return true if the execution was successful.
        return true;

      }
      catch (SqlException)
      {
        //Close connection
        this.mobjCn.Close();
        // ClearVariableValue clears mobjCmd.Parameters, so it has to run while mobjCmd is still
        // set. Moving it below the null assignments would throw inside the catch block.
        ClearVariableValue();
        //Realease the object
        this.mobjCn = null;
        // After any failure the connection is closed and every handle is dropped. The caller must
        // call BeginTrans again before the next statement, and work not yet committed in this
        // transaction is not kept.
        this.mobjCmd = null;
        this.mobjTrn = null;

        // A SqlException is rethrown unchanged so callers keep its error number. Every other
        // exception is replaced by a plain Exception that carries only the message.
        throw;
      }
      catch (Exception err)
      {
        //Close connection
        this.mobjCn.Close();

        ClearVariableValue();

        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw new Exception(err.Message);
      }
    }

    /// <summary>
    /// Execute the store procedure
    /// </summary>
    /// <param name="strStoredProcName">Stored procedure to be executed</param>    
    /// <returns>True if SQL Execution was Successful.</returns>    
    public Boolean ExecuteStoredProc(String strStoredProcName)
    {
      try
      {
        this.mobjCmd.CommandText = strStoredProcName;
        this.mobjCmd.CommandType = CommandType.StoredProcedure;

        //Clear the parameter in the command
        if (this.mobjCmd.Parameters.Count > 0)
        {
          this.mobjCmd.Parameters.Clear();
        }
        /*
         Bind the Parameter to the command
             */

        if (this.marrParamName != null && this.marrParamValue != null)
        {
          for (int i = 0; i <= (this.marrParamName.Count - 1); i++)
          {
            this.mobjCmd.Parameters.AddWithValue(this.marrParamName[i].ToString(), this.marrParamValue[i]);
          }
        }
        /*
        Bind the Output Parameter to the command
            */
        SqlParameter oParam;
        if (this.marrOutParamName != null && this.marrOutDataType != null && this.marrOutParamSize != null)
        {
          for (int i = 0; i <= (this.marrOutParamName.Count - 1); i++)
          {
            oParam = new SqlParameter();
            oParam.ParameterName = this.marrOutParamName[i].ToString();
            oParam.Direction = ParameterDirection.Output;

            //Switch the data type and assign to each different data type
            switch ((BaseEnum.eDataType)this.marrOutDataType[i])
            {
              case BaseEnum.eDataType.Integer:
                oParam.SqlDbType = SqlDbType.Int;
                break;
              case BaseEnum.eDataType.Decimal:
                oParam.SqlDbType = SqlDbType.Decimal;
                // Output decimals are fixed at precision 18. The scale is SetDecimalScale when it
                // is above zero and 2 otherwise, so the default allows 16 integer digits, as in
                // 1234567890123456.78.
                oParam.Precision = 18;
                if (this.mbytDecimalScale > 0)
                {
                  oParam.Scale = this.mbytDecimalScale;
                }
                else
                {
                  oParam.Scale = 2;
                }
                break;
              case BaseEnum.eDataType.Varchar:
                oParam.SqlDbType = SqlDbType.VarChar;
                // Only the Varchar, Char, Binary and NVarchar cases use the size given to
                // AddOutputParameters. Every other type ignores it.
                oParam.Size = Convert.ToInt32(this.marrOutParamSize[i]);
                break;
              case BaseEnum.eDataType.Char:
                oParam.SqlDbType = SqlDbType.Char;
                oParam.Size = Convert.ToInt32(this.marrOutParamSize[i]);
                break;
              case BaseEnum.eDataType.DateTime:
                oParam.SqlDbType = SqlDbType.DateTime;
                break;
              case BaseEnum.eDataType.Bit:
                oParam.SqlDbType = SqlDbType.Bit;
                break;
              case BaseEnum.eDataType.Date:
                oParam.SqlDbType = SqlDbType.Date;
                break;
              case BaseEnum.eDataType.Money:
                oParam.SqlDbType = SqlDbType.Money;
                break;
              case BaseEnum.eDataType.Binary:
                // Binary is sent as the fixed-length Binary type, with the size given by the
                // caller.
                oParam.SqlDbType = SqlDbType.Binary;
                oParam.Size = Convert.ToInt32(this.marrOutParamSize[i]);
                break;
              case BaseEnum.eDataType.Bigint:
                oParam.SqlDbType = SqlDbType.BigInt;
                break;
              case BaseEnum.eDataType.NVarchar:
                oParam.SqlDbType = SqlDbType.NVarChar;
                oParam.Size = Convert.ToInt32(this.marrOutParamSize[i]);
                break;
              case BaseEnum.eDataType.Time:
                oParam.SqlDbType = SqlDbType.Time;
                break;
              case BaseEnum.eDataType.Smallint:
                oParam.SqlDbType = SqlDbType.SmallInt;
                break;
              case BaseEnum.eDataType.Tinyint:
                oParam.SqlDbType = SqlDbType.TinyInt;
                break;
              case BaseEnum.eDataType.Float:
                oParam.SqlDbType = SqlDbType.Float;
                break;
            }
            this.mobjCmd.Parameters.Add(oParam);
          }
        }

        // The affected-record count is whatever ExecuteNonQuery reports for the procedure.
        this.mintAffectedRecord = this.mobjCmd.ExecuteNonQuery();

        if (this.marrOutParamName != null && this.marrOutDataType != null && this.marrOutParamSize != null)
        {
          // mobjParamCol keeps this command's parameters; the next statements run on a new command,
          // so ClearVariableValue does not empty the kept collection.
          this.mobjParamCol = this.mobjCmd.Parameters;
          this.mobjCmd = this.mobjCn.CreateCommand();
          this.mobjCmd.Transaction = this.mobjTrn;
        }

        //Clear the parameter in the common class
        ClearVariableValue();
        oParam = null;
        //Return true if the execution was successful.
        return true;

      }
      catch (SqlException)
      {
        //Close connection
        this.mobjCn.Close();
        ClearVariableValue();
        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw;
      }
      catch (Exception err)
      {
        //Close connection
        this.mobjCn.Close();

        ClearVariableValue();

        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw new Exception(err.Message);
      }
    }

    /// <summary>
    /// Fetch the dataset and return dataset, collections
    /// </summary>
    /// <param name="strSQLQuery">SQL-statement to be executed</param>    
    /// <param name="eReturnDataType">Indicates the return type to be returned to caller</param>   
    /// <returns>Dataset/Datatable or Collections</returns>     
    public Object RetrieveBySQL(String strSQLQuery, BaseEnum.eReturnDataType eReturnDataType)
    {
      try
      {
        int intLoop = 0;
        String strValue = "";
        Object objRetriveValue;

        this.mintAffectedRecord = 0;

        DataSet ds = null;
        System.Collections.Generic.Dictionary<int, DataRow> dicMessageCollections = null;
        DataTable dt = null;

        // The connection is assigned again so the command points at the connection opened in
        // BeginTrans.
        this.mobjCmd.Connection = this.mobjCn;
        this.mobjCmd.CommandText = strSQLQuery;
        this.mobjCmd.CommandType = CommandType.Text;

        /*
         Bind the Parameter to the command
             */

        if (this.marrParamName != null && this.marrParamValue != null)
        {
          for (int i = 0; i <= (this.marrParamName.Count - 1); i++)
          {
            this.mobjCmd.Parameters.AddWithValue(this.marrParamName[i].ToString(), this.marrParamValue[i]);
          }
        }
        ds = new DataSet("Query");

        SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
        objSqlDataAdapter.SelectCommand = this.mobjCmd;
        // Only the first result set, the table named "SearchResult", is used for the SingleString,
        // Dictionary and DataTable return types. Further result sets appear only in the returned
        // DataSet.
        objSqlDataAdapter.Fill(ds, "SearchResult");

        //Fetch the return output according to the output type.
        if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
        {
          // An empty result gives an empty string for the SingleString type, not null.
          if (ds.Tables[0].Rows.Count != 0)
          {
            // SingleString mode accepts exactly one row with one column. Any wider or longer result
            // throws, and it then takes the general catch path, which closes the connection.
            if (ds.Tables[0].Rows.Count > 1 || ds.Tables[0].Columns.Count > 1)
            {
              throw new Exception(MessageElement.strReturnSingleVal);
            }
            // The cell is returned as text, so numbers and dates come back as strings, and a
            // database null comes back as an empty string.
            strValue = ds.Tables[0].Rows[0][0].ToString();
          }
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
        {
          dicMessageCollections = new System.Collections.Generic.Dictionary<int, DataRow>();
          foreach (DataRow dr in ds.Tables[0].Rows)
          {
            // Keys run from 0 to the row count minus one, in result order. The rows still belong
            // to the filled table.
            dicMessageCollections.Add(intLoop, dr);
            intLoop++;
          }
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.DataTable)
        {
          // Copy gives a table that is separate from the DataSet, which is dropped below.
          dt = ds.Tables[0].Copy();
        }

        //Clear the parameter in the common class
        ClearVariableValue();
        objSqlDataAdapter = null;

        if (eReturnDataType == BaseEnum.eReturnDataType.DataSet)
        {
          objRetriveValue = ds;
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
        {
          ds = null;
          objRetriveValue = strValue;
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
        {
          ds = null;
          objRetriveValue = dicMessageCollections;
        }
        else
        {
          // This branch also serves any return type not named above, and in that case it returns
          // null.
          ds = null;
          objRetriveValue = dt;
        }

        return objRetriveValue;
      }
      catch (SqlException)
      {
        //Close connection
        this.mobjCn.Close();
        ClearVariableValue();
        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw;
      }
      catch (Exception err)
      {
        //Close connection
        this.mobjCn.Close();

        ClearVariableValue();

        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw new Exception(err.Message);
      }
    }

    /// <summary>
    ///  Fetch the dataset and return dataset, collections, or single value if it is stored procedure
    /// </summary>
    /// <param name="strStoredProcName">Stored procedure to be executed</param>    
    /// <param name="eReturnDataType">Indicates the return type to be returned to caller</param>   
    /// <returns>Dataset/Datatable or Collections or Single value</returns>     
    public Object RetrieveByStoredProc(String strStoredProcName, BaseEnum.eReturnDataType eReturnDataType)
    {
      try
      {
        int intLoop = 0;
        String strValue = "";
        Object objRetriveValue;

        this.mintAffectedRecord = 0;

        DataSet ds = null;
        System.Collections.Generic.Dictionary<int, DataRow> dicMessageCollections = null;
        DataTable dt = null;

        this.mobjCmd.Connection = this.mobjCn;
        this.mobjCmd.CommandText = strStoredProcName;
        this.mobjCmd.CommandType = CommandType.StoredProcedure;

        /*
         Bind the Parameter to the command
             */

        if (this.marrParamName != null && this.marrParamValue != null)
        {
          for (int i = 0; i <= (this.marrParamName.Count - 1); i++)
          {
            this.mobjCmd.Parameters.AddWithValue(this.marrParamName[i].ToString(), this.marrParamValue[i]);
          }
        }
        ds = new DataSet("Query");

        SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
        objSqlDataAdapter.SelectCommand = this.mobjCmd;
        objSqlDataAdapter.Fill(ds, "SearchResult");

        //Fetch the return output according to the output type.
        if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
        {
          if (ds.Tables[0].Rows.Count != 0)
          {
            if (ds.Tables[0].Rows.Count > 1 || ds.Tables[0].Columns.Count > 1)
            {
              throw new Exception(MessageElement.strReturnSingleValSP);
            }
            strValue = ds.Tables[0].Rows[0][0].ToString();
          }
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
        {
          dicMessageCollections = new System.Collections.Generic.Dictionary<int, DataRow>();
          foreach (DataRow dr in ds.Tables[0].Rows)
          {
            dicMessageCollections.Add(intLoop, dr);
            intLoop++;
          }
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.DataTable)
        {
          dt = ds.Tables[0].Copy();
        }

        //Clear the parameter in the common class
        ClearVariableValue();
        objSqlDataAdapter = null;

        if (eReturnDataType == BaseEnum.eReturnDataType.DataSet)
        {
          objRetriveValue = ds;
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.SingleString)
        {
          ds = null;
          objRetriveValue = strValue;
        }
        else if (eReturnDataType == BaseEnum.eReturnDataType.Dictionary)
        {
          ds = null;
          objRetriveValue = dicMessageCollections;
        }
        else
        {
          ds = null;
          objRetriveValue = dt;
        }

        return objRetriveValue;
      }
      catch (SqlException)
      {
        //Close connection
        this.mobjCn.Close();
        ClearVariableValue();
        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw;
      }
      catch (Exception err)
      {
        //Close connection
        this.mobjCn.Close();

        ClearVariableValue();

        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw new Exception(err.Message);
      }
    }

    /// <summary>
    /// Clear all variables value stored in the related variables
    /// </summary>
    private void ClearVariableValue()
    {
      // All queued input and output parameters are discarded, so every execution has to queue its
      // own parameters again.
      this.marrParamName = null;
      this.marrParamValue = null;
      this.marrOutParamName = null;
      this.marrOutDataType = null;
      this.marrOutParamSize = null;
      this.mobjCmd.Parameters.Clear();
    }


    /// <summary>
    /// Get the maximum sequence number for a table and increase based on the increment value
    /// </summary>
    /// <param name="strTableName">Indicates the name of the table</param>
    /// <param name="intIncrement">Indicates the increment value</param>
    public long GetMaxSeqNo(string strTableName, int intIncrement)
    {
      try
      {
        this.mobjCmd.Connection = this.mobjCn;
        // The sequence comes from the stored procedure sp_Gen_GetMaxSeqNo inside the current
        // transaction, so the number is only committed together with the rest of the work.
        this.mobjCmd.CommandText = "sp_Gen_GetMaxSeqNo";
        this.mobjCmd.CommandType = CommandType.StoredProcedure;

        //Clear the parameter in the command
        this.mobjCmd.Parameters.Clear();

        /*
         Bind the Parameter to the command
         */
        this.mobjCmd.Parameters.AddWithValue("@strTableName", strTableName);
        this.mobjCmd.Parameters.AddWithValue("@intIncrement", intIncrement);

        // The output is declared as Int even though the method returns long, so the value is
        // limited to the Int range.
        this.mobjCmd.Parameters.Add("@intSeqNum", SqlDbType.Int).Direction = ParameterDirection.Output;
        this.mintAffectedRecord = this.mobjCmd.ExecuteNonQuery();

        // A database null output turns into an empty string here, and int.Parse then throws a
        // FormatException. That exception goes through the general catch, which closes the
        // connection.
        int intSeqNum = int.Parse(this.mobjCmd.Parameters["@intSeqNum"].Value.ToString());

        //Clear the parameter in the command
        this.mobjCmd.Parameters.Clear();

        //Clear the parameter in the common class
        ClearVariableValue();

        //Return transaction sequence number
        return intSeqNum;
      }
      catch (SqlException)
      {
        //Close connection
        this.mobjCn.Close();
        ClearVariableValue();
        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw;
      }
      catch (Exception err)
      {
        //Close connection
        this.mobjCn.Close();

        ClearVariableValue();

        //Realease the object
        this.mobjCn = null;
        this.mobjCmd = null;
        this.mobjTrn = null;

        throw new Exception(err.Message);
      }
    }

  }
}
