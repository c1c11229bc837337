/*
 * Runs SQL against Oracle through a single object that owns one connection, one command, one data
 * reader and an optional transaction. Callers supply the connection string and SQL text,
 * optionally start a transaction or borrow one from another instance, add typed parameters, and
 * then either step through rows with Read and the field accessors or run ExecuteNonQuery or
 * ExecuteScalar. The reader is created lazily by the first call that needs it, and First discards
 * it so the next such call runs the query again. Every operation is gated on IdServerName being 0
 * (Oracle); any other value makes members return fixed defaults without touching the database.
 * Helpers also read a table's columns and primary key from the Oracle dictionary, map select-list
 * aliases onto reader columns, and fetch sequence values on their own connection.
 */
namespace Component {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.XPath;
    using System.Data.OracleClient;
    using OracleClient = System.Data.OracleClient;
    
    /// <summary>
    /// Each instance holds at most one connection, command, reader and transaction at a time and
    /// reuses them, so it runs one statement at a time. The command reads SQLText only when it is
    /// first built.
    /// </summary>
    public class SQLCoreQuery: DbComponent, IServerNameProp
    {
        #region Local Enum

        ///Enumerator
        public enum eServerName : int
        {
            /// <summary>
            /// Oracle is the only member, so the ServerName setter accepts "Oracle" in any letter
            /// case and turns every other name into "Oracle".
            /// </summary>
            Oracle,
        }
        /// <summary>
        /// A name's position in this enum becomes IdServerName. Oracle sits first, which gives the
        /// 0 that every branch in the class tests for.
        /// </summary>
        public enum eServerNameFull : int
        {
            Oracle,
            MsSql,
            MySql,
            FireBird,
            InterBase
        }

        #endregion

        #region Local Variabel

        /// <summary>
        /// These fields are typed as object and cast with `as` at each use, so a value of another
        /// type turns into null at the cast and fails there. myConnection, myCommand and myReader
        /// stay null until the first call that needs them, and are then reused.
        /// </summary>
        private object myConnection,myCommand,myReader,oraParam;
        /// <summary>
        /// Set by StartTransaction or copied by SetTransaction. Commands created while
        /// bStartTransaction is true are bound to this transaction.
        /// </summary>
        private object myTrans = null;

        ///Local variabel property
        private string _ServerName = "Oracle";
        /// <summary>
        /// Both setters keep this in step with _ServerName. The value 0 selects the Oracle code
        /// paths.
        /// </summary>
        private int _IdServerName = 0;

        //ini untuk kebutuhan store proc, update, insert, delete
        private int iRecordsAffected = 0;
        /// <summary>
        /// While this is true, ExecuteNonQuery and ExecuteScalar leave the connection open, and new
        /// commands are created inside myTrans. Commit and Rollback set it back to false.
        /// </summary>
        private bool bStartTransaction = false;
        /// <summary>
        /// Open copies this to the command's CommandTimeout in seconds; 0 leaves the command's own
        /// timeout untouched.
        /// </summary>
        private int _TimeOut = 0;
        #endregion

        #region Constructor and Destructor

        /// Constructor
        public SQLCoreQuery()
        {
            // These are the same values as the field initializers: Oracle, with index 0.
            _ServerName = "Oracle";
            _IdServerName = 0;
        }

        #endregion

        #region Local method

		/// Membuka koneksi database
        public void Open()
        {
            // The connection is created once from ConnectString, and the command only when
            // myCommand is null. A command that already exists therefore keeps its text and its
            // transaction binding, or its lack of one. For a command to join a transaction,
            // StartTransaction or SetTransaction must run before the first Open or AddParameter.
            if (IdServerName == 0)
            {
                if (myConnection == null)
                    myConnection = new OracleConnection(ConnectString);
                // Comparing the state's text to "Open" means a connection closed by Close,
                // ExecuteNonQuery or Commit is reopened here rather than replaced.
                if ((myConnection as OracleConnection).State.ToString() != "Open")
                    (myConnection as OracleConnection).Open();

                if (!bStartTransaction)
                {
                    if (myCommand == null)
                        myCommand = new OracleCommand(SQLText, (OracleConnection)myConnection);
                }
                else
                {
                    if (myCommand == null)
                        myCommand = new OracleCommand(SQLText, (OracleConnection)myConnection, (OracleTransaction)myTrans);
                }
                // The timeout is reapplied on every Open, so a TimeOut changed later takes effect
                // at the next Open. A value of 0 is skipped, not written.
                if (_TimeOut != 0)
                    (myCommand as OracleCommand).CommandTimeout = _TimeOut;
            }
        }

		/// Mendapatkan index posisi 
        public int IndexOf(string FieldName)
        {
            if (IdServerName == 0)
            {
                // Like HasRows, FieldCount and Read, this executes the command on first use when
                // no reader exists yet, so whichever of them is called first starts the query. The
                // command must already exist from Open or AddParameter.
                if (myReader == null)
                    myReader = (myCommand as OracleCommand).ExecuteReader();
                // GetOrdinal throws for a name that is not in the result; -1 comes only from the
                // non-Oracle branch.
                return (myReader as OracleDataReader).GetOrdinal(FieldName);
            }
            else
                return -1;
        }

        /// Cek jika ada row
        public bool HasRows()
        {
            if (IdServerName == 0)
            {
                if (myReader == null)
                    myReader = (myCommand as OracleCommand).ExecuteReader();
                // myReader was set just above if it was null, so this test only guards against
                // some other object stored in the field.
                if (myReader is OracleDataReader)
                    return (myReader as OracleDataReader).HasRows;
                else
                    return false;
            }
            else
                return false;
        }

        /// banyak field yang dihasilkan
        public int FieldCount
        {
            get
            {
                if (IdServerName == 0)
                {
                    if (myReader == null)
                        myReader = (myCommand as OracleCommand).ExecuteReader();
                    return (myReader as OracleDataReader).FieldCount;
                }
                else
                    return 0;
            }
        }

        /// Mendapatkan posisi item pertama
        public void First()
        {
            // Clearing the reference makes the next Read, HasRows, IndexOf or FieldCount execute
            // the command again, so reading restarts from the first row of a fresh result. The
            // previous reader is not closed here.
            myReader = null;
        }

        /// Cek apakah koneksi sedang terbuka
        public bool Active
        {
            get
            {
                if (IdServerName == 0)
                {
                    // Before any reader exists, the answer is the connection state. Once a reader
                    // exists, it is the reader's own state, whatever the connection is doing.
                    if (myReader == null)
                        return myConnection != null && (myConnection as OracleConnection).State == ConnectionState.Open;
                    return !(myReader as OracleDataReader).IsClosed;
                }
                else
                    return false;
            }
            set
            {
                // Setting true runs Open, which opens the connection and builds the command.
                // Setting false runs Close, which closes the reader and the connection.
                if (value)
                    Open();
                else
                    Close();
            }
        }

        /// Ambil nama field ada index posisi tertentu
        public string FieldName(int IndexField)
        {
            if (IdServerName == 0)
            {
                // FieldName, FieldType, Fields and the FieldTo* readers don't execute the command
                // themselves. They need a reader created by Read or another lazy call, and the
                // value getters also need Read to have returned true.
                return (myReader as OracleDataReader).GetName(IndexField);
            }
            else
                return string.Empty;
        }

        /// Ambil type field ada index posisi tertentu
        public Type FieldType(int IndexField)
        {
            if (IdServerName == 0)
            {
                return (myReader as OracleDataReader).GetFieldType(IndexField);
            }
            else
                return null;
        }

        /// Ambil value field sekarang pada posisi field name
        public string FieldToString(string FieldName)
        {
            if (IdServerName == 0)
            {
                // Convert.ToString turns DBNull.Value into an empty string, so a SQL NULL comes
                // back as "" and not as null.
                return Convert.ToString((myReader as OracleDataReader)[FieldName]);
            }
            else
                return null;
        }
        
        /// Ambil value field sekarang pada posisi field index
        public object Fields(int IndexField)
        {
            if (IdServerName == 0)
            {
                // A NULL column comes back as DBNull.Value, not null; null here only means a
                // non-Oracle server.
                return (myReader as OracleDataReader)[IndexField];
            }
            else
                return null;
        }

        /// Ambil value field sekarang pada posisi field name
        public object Fields(string FieldName)
        {
            if (IdServerName == 0)
            {
                return (myReader as OracleDataReader)[FieldName];
            }
            else
                return null;
        }

        /// Ambil value int field sekarang pada posisi field name
        public int FieldToInt(string FieldName)
        {
            if (IdServerName == 0)
            {
                // Convert.ToInt32 throws InvalidCastException on DBNull.Value, so a nullable
                // column should be tested through Fields first. The non-Oracle result -1 is
                // indistinguishable from a stored -1.
                return Convert.ToInt32((myReader as OracleDataReader)[FieldName]);
            }
            else
                return -1;
        }

        /// Ambil value float field sekarang pada posisi field name
        public double FieldToFloat(string FieldName)
        {
            if (IdServerName == 0)
            {
                // As with FieldToInt, a NULL column throws InvalidCastException, and the
                // non-Oracle branch returns 0.
                return Convert.ToDouble((myReader as OracleDataReader)[FieldName]);
            }
            else
                return 0;
        }

        /// Ambil value datetime field sekarang pada posisi field name
        public DateTime FieldToDateTime(string FieldName)
        {
            if (IdServerName == 0)
            {
                // DBNull.Value makes Convert.ToDateTime throw InvalidCastException, so NULL dates
                // must be detected through Fields before calling this.
                return Convert.ToDateTime((myReader as OracleDataReader)[FieldName]);
            }
            else
                return Convert.ToDateTime(string.Empty);
        }

        /// Proses posisi baru
        public bool Read()
        {
            if (IdServerName == 0)
            {
                // Each call advances the one shared reader and executes the command on the first
                // call. False marks the end of the rows, and the reader stays in place until First
                // or another query replaces it.
                if (myReader == null)
                    myReader = (myCommand as OracleCommand).ExecuteReader();
                return (myReader as OracleDataReader).Read();
            }
            else
                return false;
        }

        /// Tutup koneksi
        public void Close()
        {
            // The reader is closed but its reference is kept, so the accessors see a closed reader
            // until First clears it. The connection is closed here whatever bStartTransaction
            // says.
            if (IdServerName == 0)
            {
                if (myReader != null)
                    (myReader as OracleDataReader).Close();
                (myConnection as OracleConnection).Close();
            }
        }

        /// Add Parameter
        private void AddParameter(string parameterName,
            OracleType dbType,int size,
            string sourceColumn,string Value)
        {
            // The connection and command are created here if needed, but the connection is not
            // opened, so parameters can be added before Open. The new parameter is added to the
            // command's collection before its Value is set below.
            oraParam = 
                new OracleParameter(parameterName,
                dbType,size, sourceColumn);

            if (myConnection == null)
                myConnection = new OracleConnection(ConnectString);

            // This makes the same choice as Open: once a transaction has started, the command is
            // created inside myTrans, and an existing command is reused unchanged.
            if (!bStartTransaction)
            {
                if (myCommand == null)
                    myCommand = new OracleCommand(SQLText, myConnection as OracleConnection);
            }
            else
            {
                if (myCommand == null)
                    myCommand = new OracleCommand(SQLText, myConnection as OracleConnection, myTrans as OracleTransaction);
            }
            (myCommand as OracleCommand).Parameters.Add(oraParam);

            // The text is converted according to dbType. DateTime treats both null and "" as
            // DBNull.Value. Float, Number, Blob, Clob, Double, Int16 and NClob treat only "" that
            // way. For example, Number with "12.5" stores decimal 12.5, and Number with "" stores
            // DBNull.Value.
            if (dbType == OracleType.DateTime)
            {
                if (string.IsNullOrEmpty(Value))
                {
                    (oraParam as OracleParameter).Value = DBNull.Value;
                }
                else
                {
                    (oraParam as OracleParameter).Value =
                        DateTime.Parse(Value);
                }
            }
            else
            {
                // Int32 and Byte have no empty test, so "" makes the Convert call throw
                // FormatException after the parameter is already in the command's collection.
                if (dbType == OracleType.Int32)
                {
                    (oraParam as OracleParameter).Value = 
                        Convert.ToInt32(Value);
                }
                else
                {
                    if (dbType == OracleType.Float)
                    {
                        if (Value == string.Empty)
                            (oraParam as OracleParameter).Value = DBNull.Value;
                        else
                            (oraParam as OracleParameter).Value =
                                Convert.ToDouble(Value);
                    }
                    else
                    {
                        if (dbType == OracleType.Byte)
                        {
                            (oraParam as OracleParameter).Value =
                                Convert.ToByte(Value);
                        }
                        else
                        {
                            if (dbType == OracleType.Number)
                            {
                                if (Value == string.Empty)
                                    (oraParam as OracleParameter).Value = DBNull.Value;
                                else
                                    (oraParam as OracleParameter).Value =
                                        Convert.ToDecimal(Value);
                            }
                            else
                            {
                                // UtilPx.StringToByteArray turns Blob text into bytes, while Clob
                                // and NClob keep the string as it is.
                                if (dbType == OracleType.Blob)
                                {
                                    if (Value == string.Empty)
                                        (oraParam as OracleParameter).Value = DBNull.Value;
                                    else
                                        (oraParam as OracleParameter).Value =
                                            UtilPx.StringToByteArray(Value);
                                }
                                else
                                {
                                    if (dbType == OracleType.Clob)
                                    {
                                        if (Value == string.Empty)
                                            (oraParam as OracleParameter).Value = DBNull.Value;
                                        else
                                            (oraParam as OracleParameter).Value =
                                                Value;
                                    }
                                    else
                                    {//kurang tau lagi type apa yg blm dieksekusi
                                        if (dbType == OracleType.Double)
                                        {
                                            if (Value == string.Empty)
                                                (oraParam as OracleParameter).Value = DBNull.Value;
                                            else
                                                (oraParam as OracleParameter).Value =
                                                    Convert.ToDouble(Value);
                                        }
                                        else
                                        {
                                            if (dbType == OracleType.Int16)
                                            {
                                                if (Value == string.Empty)
                                                    (oraParam as OracleParameter).Value = DBNull.Value;
                                                else
                                                    (oraParam as OracleParameter).Value =
                                                        Convert.ToInt16(Value);
                                            }
                                            else
                                            {
                                                // After this last test, every other type, such as
                                                // the VarChar, Char, Raw or RowId that
                                                // GetOraTypeFromFieldType can return, receives the
                                                // raw string without conversion.
                                                if (dbType == OracleClient.OracleType.NClob)
                                                {
                                                    if (Value == string.Empty)
                                                        (oraParam as OracleParameter).Value = DBNull.Value;
                                                    else
                                                        (oraParam as OracleParameter).Value =
                                                            Value;
                                                }
                                                else //karena sdh ga tau lagi type apa ya ... balikin aja ga kompatible
                                                    (oraParam as OracleParameter).Value =
                                                    Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// Add Parameter
        private void AddParameter(string parameterName,
            OracleType dbType, int size,
            string sourceColumn, byte[] Value)
        {
            // This overload takes a byte array but repeats the string overload's lazy connection
            // and command setup and its type ladder, using Value.Length == 0 as the empty test.
            // Value must therefore not be null.
            oraParam =
                new OracleParameter(parameterName,
                dbType,size, sourceColumn);

            if (myConnection == null)
                myConnection = new OracleConnection(ConnectString);

            if (!bStartTransaction)
            {
                if (myCommand == null)
                    myCommand = new OracleCommand(SQLText, myConnection as OracleConnection);
            }
            else
            {
                if (myCommand == null)
                    myCommand = new OracleCommand(SQLText, myConnection as OracleConnection, myTrans as OracleTransaction);
            }
            (myCommand as OracleCommand).Parameters.Add(oraParam);

            // UtilPx.ByteArrayToString turns DateTime bytes back into text, which DateTime.Parse
            // then reads.
            if (dbType == OracleType.DateTime)
            {
                if (Value.Length == 0)
                {
                    (oraParam as OracleParameter).Value = DBNull.Value;
                }
                else
                {
                    (oraParam as OracleParameter).Value =
                        DateTime.Parse(UtilPx.ByteArrayToString(Value));
                }
            }
            else
            {
                if (dbType == OracleType.Int32)
                {
                    (oraParam as OracleParameter).Value =
                        Convert.ToInt32(Value);
                }
                else
                {
                    if (dbType == OracleType.Float)
                    {
                        if (Value.Length == 0)
                            (oraParam as OracleParameter).Value = DBNull.Value;
                        else
                            (oraParam as OracleParameter).Value =
                                Convert.ToDouble(Value);
                    }
                    else
                    {
                        if (dbType == OracleType.Byte)
                        {
                            (oraParam as OracleParameter).Value =
                                Convert.ToByte(Value);
                        }
                        else
                        {
                            if (dbType == OracleType.Number)
                            {
                                if (Value.Length == 0)
                                    (oraParam as OracleParameter).Value = DBNull.Value;
                                else
                                    (oraParam as OracleParameter).Value =
                                        Convert.ToDecimal(Value);
                            }
                            else
                            {
                                if (dbType == OracleType.Blob)
                                {
                                    // Blob bytes are stored as given, with no conversion, and the
                                    // Clob and NClob branches also receive the byte array itself.
                                    if (Value.Length == 0)
                                        (oraParam as OracleParameter).Value = DBNull.Value;
                                    else
                                        (oraParam as OracleParameter).Value =
                                            Value;
                                }
                                else
                                {
                                    if (dbType == OracleType.Clob)
                                    {
                                        if (Value.Length == 0)
                                            (oraParam as OracleParameter).Value = DBNull.Value;
                                        else
                                            (oraParam as OracleParameter).Value =
                                                Value;
                                    }
                                    else
                                    {//kurang tau lagi type apa yg blm dieksekusi
                                        if (dbType == OracleType.Double)
                                        {
                                            if (Value.Length == 0)
                                                (oraParam as OracleParameter).Value = DBNull.Value;
                                            else
                                                (oraParam as OracleParameter).Value =
                                                    Convert.ToDouble(Value);
                                        }
                                        else
                                        {
                                            if (dbType == OracleType.Int16)
                                            {
                                                if (Value.Length == 0)
                                                    (oraParam as OracleParameter).Value = DBNull.Value;
                                                else
                                                    (oraParam as OracleParameter).Value =
                                                        Convert.ToInt16(Value);
                                            }
                                            else if (dbType == OracleClient.OracleType.NClob)
                                            {
                                                if (Value.Length == 0)
                                                    (oraParam as OracleParameter).Value = DBNull.Value;
                                                else
                                                    (oraParam as OracleParameter).Value =
                                                        Value;
                                            }
                                            else //karena sdh ga tau lagi type apa ya ... balikin aja ga kompatible
                                                (oraParam as OracleParameter).Value =
                                                Value;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// Ambil Jumlah Regord
        private int Count
        {
            get
            {
                return -1;
            }
        }


        #endregion

        #region Global Method

        /// Menghilangkan semua parameter
        public void ClearAllParameter()
        {
            // Clearing keeps the command object, so the next statement on this instance reuses it
            // with its original text. myCommand must already exist from Open or AddParameter.
            if (IdServerName == 0)
            {
                (myCommand as OracleCommand).Parameters.Clear();
            }
        }

        /// Ambil jumlah parameter
        public int CountParameter()
        {
            if (IdServerName == 0)
            {
                // The non-Oracle branch returns -1, which no real parameter count can equal.
                return (myCommand as OracleCommand).Parameters.Count;
            }
            else
                return -1;
        }

        #endregion

        #region Global Property

        ///*Ambil informasi Version kelas
        public string Version
        {
            get
            {
                // The getter appends the current ServerName to a fixed label.
                return "v.1.67.01 for " + ServerName;
            }
        }

        ///Ambil informasi nama server
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                //cek apakan server name ada di component enum
                Array Val = Enum.GetValues(typeof(eServerName));
                // The name is matched against eServerName without regard to case, and on a match
                // the caller's own spelling is kept. For example, "ORACLE" is stored as "ORACLE"
                // and gives IdServerName 0. "MySql" is not in eServerName, so it becomes "Oracle",
                // also index 0.
                int j = Val.Length;
                string s;
                bool b = false;
                for (int i = 0; i < j; i++)
                {
                    s = Val.GetValue(i).ToString();
                    if (value.ToLower() == s.ToLower())
                    {
                        _ServerName = value;
                        b = true;
                        break;
                    }
                }
                // Because an unmatched name falls back to the first member, an unknown name does
                // not throw here. A null value does throw, at ToLower.
                if (!b)
                {
                    _ServerName = Val.GetValue(0).ToString();
                }

                //cari seq nya
                Array ValF = Enum.GetValues(typeof(eServerNameFull));
                // The index is the position in eServerNameFull of the accepted name. Every
                // eServerName member also appears there, so a match is found, and Oracle gives 0.
                for (int i = 0; i < ValF.Length; i++)
                {
                    s = ValF.GetValue(i).ToString();
                    if (_ServerName.ToLower() == s.ToLower())
                    {
                        _IdServerName = i;
                        break;
                    }
                }
            }
        }

        public int IdServerName
        {
            get
            {
                return _IdServerName;
            }
            set
            {
                // _IdServerName is written before GetValue runs, and GetValue throws
                // IndexOutOfRangeException for values outside 0 to 4. Setting 1 gives "MsSql",
                // after which every Oracle-gated member takes its fallback branch.
                _IdServerName = value;
                Array ValF = Enum.GetValues(typeof(eServerNameFull));
                _ServerName = ValF.GetValue(value).ToString();
            }
        }

        ///Ambil informasi time out untuk query
        public int TimeOut
        {
            get
            {
                return _TimeOut;
            }
            set
            {
                // The value is only stored here; Open copies any non-zero value to the command.
                _TimeOut = value;
            }
        }
        #endregion

        /// Ambil ID nextval dari database sequence yg diisi SeqName
        public int GetIdFromSequence(string SeqName)
        {
            // Non-Oracle servers get -1 without any query being run.
            if (IdServerName == 0)
            {
                return GetIdFromSequenceOracle(SeqName);
            }
            else
                return -1;
        }
        /// Ambil ID nextval dari oracle database sequence yg diisi SeqName
        private int GetIdFromSequenceOracle(string SeqName)
        {
            // The name must be one identifier or owner.identifier, with surrounding spaces
            // allowed. Each part is either quoted text or a letter followed by letters, digits, _,
            // $ or #. Anything else throws ArgumentException before the name is put into the SQL
            // text, because Oracle cannot bind an identifier as a parameter.
            if (string.IsNullOrEmpty(SeqName) ||
                !Regex.IsMatch(SeqName, "^\\s*(\"[^\"]+\"|[A-Za-z][A-Za-z0-9_$#]*)(\\.(\"[^\"]+\"|[A-Za-z][A-Za-z0-9_$#]*))?\\s*$"))
                throw new ArgumentException("Invalid sequence name.", "SeqName");
            int iRet = -1;
            StringBuilder sb = new StringBuilder();
            sb.Append("select ");
            sb.Append(SeqName);
            sb.Append(".nextval from sys.dual");
            // The value is fetched over a separate connection opened and closed here, apart from
            // myConnection and from any transaction on this instance.
            OracleConnection cnn = new OracleConnection(ConnectString);
            cnn.Open();
            OracleCommand cmd = new OracleCommand(sb.ToString(), cnn);
            // Oracle returns the value as a decimal, and Convert.ToInt32 throws OverflowException
            // once nextval passes Int32.MaxValue.
            iRet = Convert.ToInt32(cmd.ExecuteScalar());
            cnn.Close();
            return iRet;
        }

#region procedure untuk membuat dan generate query

        ///Load Struct Table From Database 
        public void LoadStructTableFromDb(string TableName,ref string PK_Name,
            ref ListStructTbl cListStructTbl)
        {
            // For non-Oracle servers, PK_Name and the list are left as they were.
            if (IdServerName == 0)
            {
                LoadStructTableFromDbOracle(TableName, ref PK_Name, ref cListStructTbl);
            }
        }
        /// Load Struct Table From Oracle 
        private void LoadStructTableFromDbOracle(string TableName,ref string PK_Name, 
            ref ListStructTbl cListStructTbl)
        {
            string strOwner=string.Empty;
            string strtemp = TableName;
            // The search for the dot starts at index 1, so "HR.EMP" gives owner "HR" and table
            // "EMP". A name with no dot leaves strOwner empty and uses the name as given. Only the
            // table part is trimmed.
            int i = strtemp.IndexOf(".", 1);
            if (i != -1)
            {
                strOwner = strtemp.Substring(0, i);
                strtemp = strtemp.Substring(i + 1, strtemp.Length - (i + 1));
                strtemp = strtemp.Trim();
                TableName = strtemp;
            }

            // This query lists the primary-key columns through the table's constraint of type 'P'.
            // Grouping by table and column removes repeated rows.
            StringBuilder sb = new StringBuilder();
            sb.Append("select table_name, COLUMN_NAME as PRIMARY_KEY ");
            sb.Append("FROM ALL_CONS_COLUMNS ");
            sb.Append("WHERE CONSTRAINT_NAME IN ( SELECT CONSTRAINT_NAME ");
            sb.Append("FROM ALL_CONSTRAINTS ");
            sb.Append("where table_name = :tbl");
            if (!string.IsNullOrEmpty(strOwner))
            {
                sb.Append(" and OWNER = :own");
            }
            sb.Append(" and CONSTRAINT_TYPE = 'P') group by table_name, COLUMN_NAME");

            ///informasi semua field dan typenya
            StringBuilder sb2 = new StringBuilder();
            sb2.Append("select column_name as name,data_type as type,nullable as is_null,data_length from  ");
            // Without an owner, the query reads user_tab_columns, the current user's tables. With
            // an owner, it reads all_tab_columns filtered by OWNER. Ordering by column_id keeps
            // the fields in table order.
            if(string.IsNullOrEmpty(strOwner))
                sb2.Append("user_tab_columns where table_name = :tbl");
            else
                sb2.Append("all_tab_columns where table_name = :tbl");
            if (!string.IsNullOrEmpty(strOwner))
            {
                sb2.Append(" and OWNER = :own");
            }
            sb2.Append(" order by column_id");

            OracleConnection cnn = new OracleConnection(ConnectString);
            cnn.Open();
            OracleCommand cmd = new OracleCommand(sb2.ToString(), cnn);
            // Table and owner names are bound in upper case, the form in which the Oracle
            // dictionary stores names created without quotes.
            cmd.Parameters.AddWithValue("tbl", TableName.ToUpper());
            if (!string.IsNullOrEmpty(strOwner))
                cmd.Parameters.AddWithValue("own", strOwner.ToUpper());
            OracleDataReader reader = cmd.ExecuteReader();
            StructTbl cStructTbl;
            // Rows are appended to cListStructTbl without clearing it, so items already in the
            // list stay ahead of these. The reader positions follow the select list: 0 name, 1
            // type, 2 nullable, 3 data_length.
            while (reader.Read())
            {
                cStructTbl = new StructTbl();
                cStructTbl.FieldName = reader[0].ToString();
                cStructTbl.IsNull = reader[2].ToString();
                cStructTbl.FieldType = reader[1].ToString();
                cStructTbl.DataLength = reader[3].ToString();
                cStructTbl.FieldSubType = string.Empty;
                cListStructTbl.Add(cStructTbl);
            }
            reader.Close();
            cnn.Close();

            //////informasi yg merupakan PK dari db
            OracleConnection cnn2 = new OracleConnection(ConnectString);
            cnn2.Open();
            OracleCommand cmd2 = new OracleCommand(sb.ToString(), cnn2);
            cmd2.Parameters.AddWithValue("tbl", TableName.ToUpper());
            if (!string.IsNullOrEmpty(strOwner))
                cmd2.Parameters.AddWithValue("own", strOwner.ToUpper());
            OracleDataReader reader2 = cmd2.ExecuteReader();
            System.Collections.ArrayList aCol = new System.Collections.ArrayList();
            while (reader2.Read())
            {
                aCol.Add(reader2[1].ToString());
            }
            reader2.Close();
            cnn2.Close();

            ///mendapatkan PK_Name
            PK_Name = string.Empty;
            // The key columns are joined with commas in query order and with no trailing comma:
            // ["ID","LINE"] gives "ID,LINE", and a table with no primary key gives "".
            for (int i2 = 0; i2 < aCol.Count; i2++)
            {
                if ((i2 + 1) == aCol.Count)
                {
                    PK_Name = PK_Name + aCol[i2].ToString();
                }
                else
                {
                    PK_Name = PK_Name + aCol[i2].ToString() + ",";
                }
            }
            ///untuk informasi bahwa kolom tsb adalah pk
            for (int i2 = 0; i2 < cListStructTbl.Item.Count; i2++)
            {
                // Each field whose name equals a key column gets PrimaryKey "PK". The comparison
                // is case-sensitive, and both names come from the dictionary. Other fields keep
                // their PrimaryKey unchanged.
                for (int j = 0; j < aCol.Count; j++)
                {
                    if (cListStructTbl.Item[i2].FieldName == aCol[j].ToString())
                    {
                        cListStructTbl.Item[i2].PrimaryKey = "PK";
                        break;
                    }
                }
            }
        }

        ///Ambil value tipe uint nya sqldb dari tipe field
        private OracleType GetOraTypeFromFieldType(String sFieldTyp)
        {
            // Matches are exact and case-sensitive against lower-case names, so "VARCHAR2" or
            // "Date" falls through to the VarChar default. "date" and "datetime" both map to
            // DateTime, and "byte" maps to Raw.
            if (sFieldTyp == "varchar2")
            {
                return OracleType.VarChar;
            }
            else
                if (sFieldTyp == "number")
                {
                    return OracleType.Number;
                }
                else
                    if (sFieldTyp == "datetime")
                    {
                        return OracleType.DateTime;
                    }
                    else
                        if (sFieldTyp == "date")
                        {
                            return OracleType.DateTime;
                        }
                        else
                            if (sFieldTyp == "blob")
                            {
                                return OracleType.Blob;
                            }
                            else
                                if (sFieldTyp == "byte")
                                {
                                    return OracleType.Raw;
                                }
                                else
                                    if (sFieldTyp == "float")
                                    {
                                        return OracleType.Float;
                                    }
                                    else
                                        if (sFieldTyp == "int16")
                                        {
                                            return OracleType.Int16;
                                        }
                                        else
                                            if (sFieldTyp == "int32")
                                            {
                                                return OracleType.Int32;
                                            }
                                            else
                                                if (sFieldTyp == "double")
                                                {
                                                    return OracleType.Double;
                                                }
                                                else
                                                    if (sFieldTyp == "clob")
                                                    {
                                                        return OracleType.Clob;
                                                    }
                                                    else
                                                        if (sFieldTyp == "rowid")
                                                        {
                                                            return OracleType.RowId;
                                                        }
                                                        else
                                                            if (sFieldTyp == "char")
                                                            {
                                                                return OracleType.Char;
                                                            }
                                                            else
                                                                return OracleType.VarChar;
        }
        /// Add Parameter
        public void AddParameter(string parameterName,
            string dbType,int size, string sourceColumn,
            string Value, string FieldSubTypeValue)
        {
            if (IdServerName == 0)
            {
                // The type name is translated by GetOraTypeFromFieldType and passed to the private
                // overload. On non-Oracle servers nothing is added.
                AddParameter(parameterName, GetOraTypeFromFieldType(dbType),
                    size, sourceColumn, Value);
            }
        }

        /// Add Parameter
        public void AddParameter(string parameterName,
            string dbType, int size, string sourceColumn,
            byte[] Value, string FieldSubTypeValue)
        {
            if (IdServerName == 0)
            {
                AddParameter(parameterName, GetOraTypeFromFieldType(dbType),
                    size, sourceColumn, Value);
            }
        }

#endregion

#region Store Procedure Part


        /// Eksekusi SQL
        public int ExecuteNonQuery()
        {
            // Open ensures the connection and command exist first. Outside a transaction the
            // connection is closed afterwards, while the command is kept for reuse. On non-Oracle
            // servers i stays -1, which is still stored in iRecordsAffected.
            int i = -1;
            Open();
            if (IdServerName == 0)
            {
                i = (myCommand as OracleCommand).ExecuteNonQuery();
                // Inside a transaction the connection must stay open for the statements that
                // follow; Commit or Rollback closes it.
                if (!bStartTransaction)
                    (myConnection as OracleConnection).Close();
            }
            iRecordsAffected = i;
            return i;
        }

        /// Eksekusi SQL
        public object ExecuteScalar()
        {
            // The connection is handled the same way as in ExecuteNonQuery. The result is the
            // first column of the first row, null when there are no rows, and null on non-Oracle
            // servers.
            object o = null;
            Open();
            if (IdServerName == 0)
            {
                o = (myCommand as OracleCommand).ExecuteScalar();
                if (!bStartTransaction)
                    (myConnection as OracleConnection).Close();
            }
            return o;
        }
#endregion

#region Load Struct Table From Data Reader

        ///Load Struct Table From Business Source  
        public void LoadStructTableFromDataReader(ref
            ListStructTblFromDataReader aListStructTblFromDataReader)
        {
            // On non-Oracle servers the list is left untouched.
            if (IdServerName == 0)
            {
                LoadStructTableFromDataReaderMSOracle(ref aListStructTblFromDataReader);
            }
        }

        /// Load Struct Table From Business Source  
        private void LoadStructTableFromDataReaderMSOracle(ref 
            ListStructTblFromDataReader aListStructTblFromDataReader)
        {
            // Everything below runs inside the try, so any failure, from executing the command to
            // parsing the select list, sets the caller's list variable to null instead of
            // throwing.
            try
            {
            // The command is executed lazily, as in Read, which leaves the reader before its first
            // row so Read can follow.
            if (myReader == null)
                myReader = (myCommand as OracleCommand).ExecuteReader();
            // The schema table has one row per result column. Values at fixed positions of each
            // schema row are copied into the entry as strings, and the MapName copied here is
            // replaced by the mapping pass below.
            DataTable drSchema = (myReader as OracleDataReader).GetSchemaTable();
            StructTblFromDataReader cStructTblFromDataReader;
            for (int i = 0; i < drSchema.Rows.Count; i++)
            {
                cStructTblFromDataReader = new StructTblFromDataReader();
                cStructTblFromDataReader.FieldName = drSchema.Rows[i].ItemArray.GetValue(0).ToString();
                cStructTblFromDataReader.FieldType = drSchema.Rows[i].ItemArray.GetValue(5).ToString();
                cStructTblFromDataReader.MaxLength = drSchema.Rows[i].ItemArray.GetValue(2).ToString();
                cStructTblFromDataReader.NumericPrecision = drSchema.Rows[i].ItemArray.GetValue(3).ToString();
                cStructTblFromDataReader.NumericScale = drSchema.Rows[i].ItemArray.GetValue(4).ToString();
                cStructTblFromDataReader.DbIsNull = drSchema.Rows[i].ItemArray.GetValue(8).ToString();
                cStructTblFromDataReader.Unique = drSchema.Rows[i].ItemArray.GetValue(12).ToString();
                cStructTblFromDataReader.PrimaryKey = drSchema.Rows[i].ItemArray.GetValue(11).ToString();//"IsKey"

                cStructTblFromDataReader.MapName = drSchema.Rows[i].ItemArray.GetValue(15).ToString();
                aListStructTblFromDataReader.Add(cStructTblFromDataReader);
            }

            ///Map Column
            Dictionary<string, string> aStrckMap = new Dictionary<string, string>();
            // The text between "select " and the first "from" is treated as the select list.
            // Positions are searched in the lower-case copy and cut from the original copy, so the
            // mapped names keep their original case.
            string strSqlTxt = SQLText.ToLower();
            string strSqlTxt2 = SQLText;
            int isi;
            isi = strSqlTxt.IndexOf("select ");
            if (isi != -1)
            {
                // Adding 6 skips "select" but keeps the space after it, which the later Trim
                // removes.
                strSqlTxt = strSqlTxt.Substring(isi + 6);
                strSqlTxt2 = strSqlTxt2.Substring(isi + 6);
            }
            isi = strSqlTxt.IndexOf("from");
            if (isi != -1)
            {
                strSqlTxt = strSqlTxt.Substring(0, isi); 
                strSqlTxt2 = strSqlTxt2.Substring(0, isi); //sama juga di 2 kan
            }
            // For "select * from ..." the map stays empty, so every MapName becomes its FieldName.
            if (strSqlTxt2.Trim() != "*")
            {
                string key = string.Empty;
                string strVal = string.Empty;
                string sItem;
                int ifrom = 0;
                int iix = 0;
                // A comma is appended so that every item, including the last, ends at a comma. For
                // example, "select a.id, name as nm from t" gives "a.id, name as nm,". "a.id"
                // loses everything up to its dot and maps "id" to "id", while "name as nm" maps
                // "nm" to "name".
                strSqlTxt = strSqlTxt2.Trim() + ",";
                while (strSqlTxt.IndexOf(",") != -1)
                {
                    isi = strSqlTxt.IndexOf(",");
                    sItem = strSqlTxt.Substring(0, isi);
                    sItem = sItem.Trim();
                    iix = sItem.IndexOf(".");
                    if (iix != -1)
                        sItem = sItem.Substring(iix + 1, sItem.Length - iix - 1);
                    sItem = sItem.Trim();
                    // With a space, the first word is the source and the text after the next word
                    // is the alias key. "name as nm" gives key "nm", and "name nm", whose
                    // remainder has no space, also gives key "nm".
                    if (sItem.IndexOf(" ") != -1)
                    {
                        ifrom = sItem.IndexOf(" ");
                        strVal = sItem.Substring(0, ifrom);
                        strVal = strVal.Trim();
                        sItem = sItem.Substring(ifrom, sItem.Length - ifrom);
                        sItem = sItem.Trim();
                        if (sItem.IndexOf(" ") != -1)
                        {
                            ifrom = sItem.IndexOf(" ");
                            key = sItem.Substring(ifrom, sItem.Length - ifrom);
                            key = key.Trim();
                        }
                        else
                            key = sItem;
                        // Dictionary.Add throws on a repeated key, for example the same alias used
                        // twice, and the catch below then sets the list to null.
                        aStrckMap.Add(key.ToLower(), strVal);
                    }
                    else
                    {
                        aStrckMap.Add(sItem.ToLower(), sItem);
                    }
                    strSqlTxt = strSqlTxt.Substring(isi + 1);
                }
            }
            // A column whose lower-cased name is a key takes the mapped source name, while other
            // columns, and every column when the map is empty, use their own name. In the example
            // above, a reader column NM gets MapName "name".
            for (int i = 0; i < aListStructTblFromDataReader.Item.Count; i++)
            {
                if (aStrckMap.Count == 0)
                {
                    aListStructTblFromDataReader.Item[i].MapName = aListStructTblFromDataReader.Item[i].FieldName;
                }
                else
                {
                    if (aStrckMap.ContainsKey(aListStructTblFromDataReader.Item[i].FieldName.ToLower()))
                    {
                        aListStructTblFromDataReader.Item[i].MapName = aStrckMap[aListStructTblFromDataReader.Item[i].FieldName.ToLower()];
                    }
                    else
                        aListStructTblFromDataReader.Item[i].MapName = aListStructTblFromDataReader.Item[i].FieldName;
                }
            }
}
catch
{
    aListStructTblFromDataReader = null;
}
        }

        ///Load Blob From Field
        public Byte[] LoadBlobFromField(int IndexField)
        {
            // A current row from Read is required. A NULL column, or a non-Oracle server, returns
            // null. For a non-null column the LOB's Value is cast to byte[], which matches a BLOB
            // column.
            if (IdServerName == 0)
            {
                OracleLob lobTemp = null;
                if (!(myReader as OracleDataReader).IsDBNull(IndexField))
                {
                    lobTemp = (myReader as OracleDataReader).GetOracleLob(IndexField);
                    return (Byte[])lobTemp.Value;
                }
            }
            return null;
        }
       
#endregion

#region Update Procedur Part2

        // Tambahan untuk menghandle transaksi
        /// Set jumlah record yg diaffected
        public int RecordsAffected
        {
            set
            {
                iRecordsAffected = value;
            }
            get
            {
                return iRecordsAffected;
            }
        }

        /// masukkan ini sm dgn begin tran
        public void StartTransaction()
        {
            // The parameterless overload uses ReadCommitted isolation.
            StartTransaction(IsolationLevel.ReadCommitted);
        }

        /// masukkan ini sm dgn begin tran
        public void StartTransaction(IsolationLevel IsolLevel)
        {
            // The flag is raised before the connection work, and the catch lowers it and clears
            // myTrans before rethrowing, so a failed start leaves no transaction state behind.
            bStartTransaction = true;

            try
            {
                if (IdServerName == 0)
                {
                    if (myConnection == null)
                        myConnection = new OracleConnection(ConnectString);
                    if ((myConnection as OracleConnection).State.ToString() != "Open")
                        (myConnection as OracleConnection).Open();
                    // This must happen before myCommand is created, because Open and AddParameter
                    // bind only newly created commands to myTrans.
                    myTrans = (myConnection as OracleConnection).BeginTransaction(IsolLevel);
                }
            }
            catch
            {
                bStartTransaction = false;
                myTrans = null;
                throw;
            }
        }

        /// commit
        public void Commit()
        {
            // myTrans must have been set by StartTransaction or SetTransaction. After the commit,
            // the flag is lowered and both the reader and the connection are closed, because
            // ExecuteNonQuery and ExecuteScalar leave the connection open while a transaction
            // runs.
            if (IdServerName == 0)
            {
                (myTrans as OracleTransaction).Commit();
                bStartTransaction = false;//di off kan lagi
                ///karena bStartTransaction selalu false dan return dr conn ga dilakukan di procedure execute ... kita return disini dlm kondisi bStartTransaction false
                ///penting ... dr sini akan return Conn yg ada didalamnya ada transac ... kalo nonaktifkan ini akan berbahaya krn jd open  bbrp conn
                if (myReader != null)
                    (myReader as OracleDataReader).Close();
                if(myConnection!=null)
                    (myConnection as OracleConnection).Close();
            }
        }
        /// rollback
        public void Rollback()
        {
            // Rollback mirrors Commit: it undoes the work, lowers the flag, and closes the reader
            // and the connection.
            if (IdServerName == 0)
            {
                (myTrans as OracleTransaction).Rollback();
                bStartTransaction = false;
                if (myReader != null)
                    (myReader as OracleDataReader).Close();
                if (myConnection != null)
                    (myConnection as OracleConnection).Close();
            }
        }

        /// Set untuk transaksi
        public SQLCoreQuery SetTransaction
        {
            // This copies another instance's connection, transaction and flag, so both instances
            // run their statements in one transaction. It must be set before this instance builds
            // its command. Commit or Rollback on either instance closes the shared connection.
            set
            {
                myConnection = value.myConnection;
                myTrans = value.myTrans;
                bStartTransaction = value.bStartTransaction;
            }
        }

        /// ini gunanya untuk transaksi di posting terakhir aja ...selain transaksi ga dibikin nantinya semua open diblkg yg tdk diharapkan
        /// Set Connection
        public object Connection
        {
            // Whatever object is stored here is cast to OracleConnection at every use.
            set
            {
                myConnection = value;
            }
            get
            {
                return myConnection;
            }
        }

        /// Masukkan ini yg parameter StartTransaction true
        public bool IsStartTransaction
        {
            get
            {
                // This is true from StartTransaction, or from a SetTransaction copy, until Commit
                // or Rollback.
                return bStartTransaction;
            }
        }
#endregion 
    }

}
