// Stand-in for Oracle's client (System.Data.OracleClient, with its OCI library) and for the
// Oracle server: it is not Oracle's code. It hands the SQL to SQLite through Mono.Data.Sqlite;
// the connection string names the SQLite database file ("Data Source=file.db").
// It holds only what Component.SQLCoreQuery calls, and computes from the SQLite database what
// SQLCoreQuery's own SQL reads from Oracle: sys.dual, sequences and the dictionary views.
// With a real Oracle, reference the framework's System.Data.OracleClient instead.
namespace System.Data.OracleClient
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Mono.Data.Sqlite;

    public enum OracleType
    {
        Blob, Byte, Char, Clob, DateTime, Double, Float, Int16, Int32, NClob, Number, Raw, RowId, VarChar
    }

    public sealed class OracleConnection
    {
        // Built anew on each open from the tables of the database file. The owner is
        // SQLite's name for that file's schema, MAIN, so "MAIN.TABLE" works in queries too.
        private const string DictionarySql =
            "ATTACH DATABASE ':memory:' AS sys;" +
            "CREATE TABLE sys.dual (dummy VARCHAR2(1)); INSERT INTO sys.dual VALUES ('X');" +
            "CREATE TEMP VIEW user_tab_columns AS SELECT 'MAIN' AS owner, upper(t.name) AS table_name," +
            " upper(c.name) AS column_name," +
            " upper(trim(CASE WHEN instr(c.type, '(') > 0 THEN substr(c.type, 1, instr(c.type, '(') - 1) ELSE c.type END)) AS data_type," +
            " CAST(substr(c.type, instr(c.type, '(') + 1) AS INTEGER) AS data_length," +
            " CASE WHEN c.\"notnull\" THEN 'N' ELSE 'Y' END AS nullable, c.cid + 1 AS column_id, c.pk AS pk" +
            " FROM main.sqlite_master t JOIN pragma_table_info(t.name) c WHERE t.type = 'table' AND t.name NOT LIKE 'sqlite%';" +
            "CREATE TEMP VIEW all_tab_columns AS SELECT * FROM user_tab_columns;" +
            "CREATE TEMP VIEW all_cons_columns AS SELECT owner, 'PK_' || table_name AS constraint_name, table_name," +
            " column_name, pk AS position FROM user_tab_columns WHERE pk > 0;" +
            "CREATE TEMP VIEW all_constraints AS SELECT DISTINCT owner, constraint_name, table_name," +
            " 'P' AS constraint_type FROM all_cons_columns;";

        internal readonly SqliteConnection Sqlite;

        public OracleConnection(string connectionString)
        {
            Sqlite = new SqliteConnection(connectionString);
        }

        public ConnectionState State
        {
            get { return Sqlite.State; }
        }

        public void Open()
        {
            Sqlite.Open();
            // In these views data_length is the number inside the type's parentheses, so
            // number(10) gives 10 and date gives 0, whereas Oracle reports storage bytes, 22 for
            // NUMBER and 7 for DATE.
            new SqliteCommand(DictionarySql, Sqlite).ExecuteNonQuery();
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public OracleTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new OracleTransaction(Sqlite.BeginTransaction(isolationLevel));
        }
    }

    public sealed class OracleTransaction
    {
        internal readonly SqliteTransaction Sqlite;

        internal OracleTransaction(SqliteTransaction transaction)
        {
            Sqlite = transaction;
        }

        public void Commit()
        {
            Sqlite.Commit();
        }

        public void Rollback()
        {
            Sqlite.Rollback();
        }
    }

    public sealed class OracleParameter
    {
        /// <summary>
        /// This stub keeps only the name; the type, size and source column are dropped, unlike
        /// Oracle's client, which sets OracleType, Size and SourceColumn on the parameter.
        /// </summary>
        public OracleParameter(string parameterName, OracleType oracleType, int size, string sourceColumn)
        {
            ParameterName = parameterName;
        }

        public OracleParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public int Add(object value)
        {
            base.Add((OracleParameter)value);
            return Count - 1;
        }

        public OracleParameter AddWithValue(string parameterName, object value)
        {
            OracleParameter parameter = new OracleParameter(parameterName, value);
            base.Add(parameter);
            return parameter;
        }
    }

    public sealed class OracleCommand
    {
        /// <summary>
        /// Only a bare CREATE SEQUENCE matches; with options such as START WITH or INCREMENT BY the
        /// text goes to SQLite unchanged, while Oracle accepts those options.
        /// </summary>
        private static readonly Regex CreateSequence =
            new Regex(@"^\s*create\s+sequence\s+(?:[\w$#]+\.)?([\w$#]+)\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex NextVal =
            new Regex(@"(?:[\w$#]+\.)?([\w$#]+)\.nextval\b", RegexOptions.IgnoreCase);

        private readonly string commandText;
        private readonly OracleConnection connection;
        private readonly OracleTransaction transaction;
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public OracleCommand(string commandText, OracleConnection connection)
            : this(commandText, connection, null)
        {
        }

        public OracleCommand(string commandText, OracleConnection connection, OracleTransaction transaction)
        {
            this.commandText = commandText;
            this.connection = connection;
            this.transaction = transaction;
        }

        public int CommandTimeout { get; set; }

        public OracleParameterCollection Parameters
        {
            get { return parameters; }
        }

        public OracleDataReader ExecuteReader()
        {
            return new OracleDataReader(Translate().ExecuteReader());
        }

        public object ExecuteScalar()
        {
            return Translate().ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            Match sequence = CreateSequence.Match(commandText);
            if (!sequence.Success)
                return Translate().ExecuteNonQuery();
            // a sequence is a row of ora_sequences, kept in the database file
            Command("CREATE TABLE IF NOT EXISTS ora_sequences (name VARCHAR2(128) PRIMARY KEY, last_value NUMBER NOT NULL)").ExecuteNonQuery();
            SqliteCommand insert = Command("INSERT INTO ora_sequences (name, last_value) VALUES (:name, 0)");
            insert.Parameters.AddWithValue("name", sequence.Groups[1].Value.ToUpper());
            return insert.ExecuteNonQuery();
        }

        // NAME.nextval becomes the sequence's next value; :name parameters are SQLite's own
        private SqliteCommand Translate()
        {
            // Each NAME.nextval is replaced by one number when the text is translated, so an
            // INSERT ... SELECT over many rows gets the same value for each row, whereas Oracle
            // draws a new value per row.
            SqliteCommand command = Command(NextVal.Replace(commandText, delegate(Match m)
            {
                SqliteCommand next = Command("UPDATE ora_sequences SET last_value = last_value + 1 WHERE name = :name RETURNING last_value");
                next.Parameters.AddWithValue("name", m.Groups[1].Value.ToUpper());
                object value = next.ExecuteScalar();
                if (value == null)
                    throw new InvalidOperationException("ORA-02289: sequence does not exist: " + m.Groups[1].Value);
                return value.ToString();
            }));
            foreach (OracleParameter parameter in parameters)
                command.Parameters.AddWithValue(parameter.ParameterName.TrimStart(':'), parameter.Value ?? DBNull.Value);
            return command;
        }

        private SqliteCommand Command(string sql)
        {
            SqliteCommand command = new SqliteCommand(sql, connection.Sqlite);
            if (transaction != null)
                command.Transaction = transaction.Sqlite;
            if (CommandTimeout != 0)
                command.CommandTimeout = CommandTimeout;
            return command;
        }
    }

    public sealed class OracleDataReader
    {
        // Oracle's order of the schema table's columns
        private static readonly string[] SchemaColumns =
        {
            "ColumnName", "ColumnOrdinal", "ColumnSize", "NumericPrecision", "NumericScale", "DataType",
            "ProviderType", "IsLong", "AllowDBNull", "IsAliased", "IsExpression", "IsKey", "IsUnique",
            "BaseSchemaName", "BaseTableName", "BaseColumnName"
        };

        private readonly SqliteDataReader reader;

        internal OracleDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public object this[int i]
        {
            get { return reader[i]; }
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public int FieldCount
        {
            get { return reader.FieldCount; }
        }

        public bool HasRows
        {
            get { return reader.HasRows; }
        }

        public bool IsClosed
        {
            get { return reader.IsClosed; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }

        public string GetName(int i)
        {
            return reader.GetName(i);
        }

        public Type GetFieldType(int i)
        {
            return reader.GetFieldType(i);
        }

        public int GetOrdinal(string name)
        {
            return reader.GetOrdinal(name);
        }

        public bool IsDBNull(int i)
        {
            return reader.IsDBNull(i);
        }

        public OracleLob GetOracleLob(int i)
        {
            return new OracleLob(reader.GetValue(i));
        }

        public DataTable GetSchemaTable()
        {
            DataTable sqlite = reader.GetSchemaTable();
            DataTable schema = new DataTable("SchemaTable");
            foreach (string name in SchemaColumns)
                schema.Columns.Add(name, sqlite.Columns[name].DataType);
            foreach (DataRow row in sqlite.Rows)
            {
                DataRow oracleRow = schema.NewRow();
                foreach (string name in SchemaColumns)
                    oracleRow[name] = row[name];
                schema.Rows.Add(oracleRow);
            }
            return schema;
        }
    }

    public sealed class OracleLob
    {
        internal OracleLob(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
