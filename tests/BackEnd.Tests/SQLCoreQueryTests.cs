/*
 * Tests SQLCoreQuery against a new SQLite file in the temp folder for each test, written with
 * Oracle-style SQL; xUnit builds a new instance per test and Dispose deletes the file. Query sets
 * the connection string and SQL on a fresh object, and Execute returns the affected row count.
 * Tests cover reading with Open, Read and Close, typed parameters including empty ones, a
 * transaction shared through SetTransaction, sequences, table structure, blobs and the server name
 * setting.
 */
using System;
using System.IO;
using Component;
using Xunit;

namespace BackEnd.Tests
{
    // SQLCoreQuery through the Oracle stand-in (stubs/OracleClient), on a new SQLite file each test
    public class SQLCoreQueryTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so every test instance gets its own
        /// file name.
        /// </summary>
        private readonly string database = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");

        private string connectString
        {
            get { return "Data Source=" + database; }
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing, as after a test that never
            // opened the database.
            File.Delete(database);
        }

        private SQLCoreQuery Query(string sql)
        {
            SQLCoreQuery query = new SQLCoreQuery();
            query.ConnectString = connectString;
            query.SQLText = sql;
            return query;
        }

        private int Execute(string sql)
        {
            return Query(sql).ExecuteNonQuery();
        }

        /// <summary>
        /// A composite primary key and one nullable column, used by both structure tests.
        /// </summary>
        private const string DetailTable =
            "create table detail (kode varchar2(10) not null, nomor number(5) not null, ket varchar2(100), primary key (kode, nomor))";

        [Fact]
        public void QueryAndRead()
        {
            Execute("create table barang (id number(10) primary key, nama varchar2(50), harga float, masuk date)");
            Execute("insert into barang values (1, 'Buku', 12.5, '2026-01-02 00:00:00')");
            Execute("insert into barang values (2, 'Pena', 3.25, '2026-03-04 00:00:00')");

            SQLCoreQuery query = Query("select id, nama, harga, masuk from barang order by id");
            query.TimeOut = 30;
            query.Open();
            Assert.True(query.Active);
            Assert.True(query.HasRows());
            // FieldCount, IndexOf and HasRows work right after Open, before the first Read;
            // IndexOf is zero-based, so nama is 1.
            Assert.Equal(4, query.FieldCount);
            Assert.Equal(1, query.IndexOf("nama"));
            Assert.True(query.Read());
            Assert.True(query.Active);
            Assert.Equal("nama", query.FieldName(1));
            Assert.Equal(typeof(string), query.FieldType(1));
            Assert.Equal(1, query.FieldToInt("id"));
            Assert.Equal("Buku", query.FieldToString("nama"));
            Assert.Equal("Buku", query.Fields(1));
            Assert.Equal("Buku", query.Fields("nama"));
            Assert.Equal(12.5, query.FieldToFloat("harga"));
            // The date column, inserted as text, reads back as a DateTime at midnight.
            Assert.Equal(new DateTime(2026, 1, 2), query.FieldToDateTime("masuk"));
            Assert.True(query.Read());
            Assert.Equal("Pena", query.FieldToString("nama"));
            // Read returns false past the last row, and Close clears Active.
            Assert.False(query.Read());
            query.Close();
            Assert.False(query.Active);

            SQLCoreQuery empty = Query("select id from barang where id = 99");
            empty.Open();
            Assert.False(empty.HasRows());
            empty.Close();
        }

        [Fact]
        public void ParametersOfEachTypeGoInAndEmptyOnesAsNull()
        {
            Execute("create table jenis (v varchar2(20), n number(10,2), d date, i32 number(10), f float, db double, i16 number(5), c clob, b blob)");
            SQLCoreQuery insert = Query("insert into jenis values (:v, :n, :d, :i32, :f, :db, :i16, :c, :b)");
            // Every value is given as text and converted by the type name; for example "12.75"
            // with number reads back as 12.75.
            insert.AddParameter("v", "varchar2", 20, "v", "teks", string.Empty);
            insert.AddParameter("n", "number", 10, "n", "12.75", string.Empty);
            insert.AddParameter("d", "date", 0, "d", "2026-05-06", string.Empty);
            insert.AddParameter("i32", "int32", 10, "i32", "42", string.Empty);
            insert.AddParameter("f", "float", 0, "f", "1.5", string.Empty);
            insert.AddParameter("db", "double", 0, "db", "2.25", string.Empty);
            insert.AddParameter("i16", "int16", 5, "i16", "7", string.Empty);
            insert.AddParameter("c", "clob", 0, "c", "isi panjang", string.Empty);
            insert.AddParameter("b", "blob", 0, "b", "isi blob", string.Empty);
            Assert.Equal(9, insert.CountParameter());
            // One inserted row is both the return value and RecordsAffected.
            Assert.Equal(1, insert.ExecuteNonQuery());
            Assert.Equal(1, insert.RecordsAffected);

            SQLCoreQuery empty = Query("insert into jenis (v, n, d, f, db, i16, c, b) values ('kosong', :n, :d, :f, :db, :i16, :c, :b)");
            // Each non-text type gets an empty value, which must be stored as DBNull; i32 is left
            // out of the column list and so is null too.
            string[,] types = { { "n", "number" }, { "d", "date" }, { "f", "float" }, { "db", "double" }, { "i16", "int16" }, { "c", "clob" }, { "b", "blob" } };
            for (int i = 0; i < types.GetLength(0); i++)
                empty.AddParameter(types[i, 0], types[i, 1], 0, types[i, 0], string.Empty, string.Empty);
            empty.ExecuteNonQuery();
            empty.ClearAllParameter();
            Assert.Equal(0, empty.CountParameter());

            SQLCoreQuery read = Query("select * from jenis order by v");
            read.Open();
            // The empty row comes first because kosong sorts before teks in order by v.
            Assert.True(read.Read());
            Assert.Equal("kosong", read.FieldToString("v"));
            for (int i = 1; i < 9; i++)
                Assert.Equal(DBNull.Value, read.Fields(i));
            Assert.True(read.Read());
            Assert.Equal(12.75, read.FieldToFloat("n"));
            Assert.Equal(new DateTime(2026, 5, 6), read.FieldToDateTime("d"));
            Assert.Equal(42, read.FieldToInt("i32"));
            Assert.Equal(1.5, read.FieldToFloat("f"));
            Assert.Equal(2.25, read.FieldToFloat("db"));
            Assert.Equal(7, read.FieldToInt("i16"));
            Assert.Equal("isi panjang", read.FieldToString("c"));
            // Column 8 is the blob, read as bytes and decoded as UTF-8.
            Assert.Equal("isi blob", UtilPx.ByteArrayToString(read.LoadBlobFromField(8)));
            read.Close();

            SQLCoreQuery scalar = Query("select count(*) from jenis where n = :n");
            scalar.AddParameter("n", "number", 10, "n", "12.75", string.Empty);
            // Convert.ToInt64 accepts whatever numeric type the provider returns for count.
            Assert.Equal(1L, Convert.ToInt64(scalar.ExecuteScalar()));
            // The update touches both rows, so 2.
            Assert.Equal(2, Execute("update jenis set c = 'baru'"));
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void TransactionJoinedBySetTransaction(bool commit, int rows)
        {
            Execute("create table catatan (id number(10))");
            SQLCoreQuery first = Query("insert into catatan values (1)");
            // With commit the count is 2, with rollback 0, which shows the second insert ran in
            // the first query's transaction.
            first.StartTransaction();
            Assert.True(first.IsStartTransaction);
            first.ExecuteNonQuery();
            SQLCoreQuery second = Query("insert into catatan values (2)");
            second.SetTransaction = first;
            second.ExecuteNonQuery();
            if (commit)
                first.Commit();
            else
                first.Rollback();
            Assert.False(first.IsStartTransaction);

            // The count is read through a new query after the transaction ended, and compared as a
            // boxed long.
            Assert.Equal((long)rows, Query("select count(*) from catatan").ExecuteScalar());
        }

        [Fact]
        public void StartTransactionThatCannotOpenTheDatabaseFails()
        {
            SQLCoreQuery query = Query("select 1 from sys.dual");
            // The path puts a folder under the database file itself, so the database cannot be
            // opened and StartTransaction must throw and leave IsStartTransaction false.
            query.ConnectString = "Data Source=" + Path.Combine(database, "tidak-ada", "x.db");
            Assert.ThrowsAny<Exception>(() => query.StartTransaction());
            Assert.False(query.IsStartTransaction);
        }

        [Fact]
        public void GetIdFromSequenceCountsOnAcrossConnections()
        {
            Execute("create sequence seq_nota");
            // Each call uses a new query object, yet the sequence goes on 1, 2, 3; the name is
            // matched without case and may carry the main schema.
            Assert.Equal(1, Query(null).GetIdFromSequence("seq_nota"));
            Assert.Equal(2, Query(null).GetIdFromSequence("SEQ_NOTA"));
            Assert.Equal(3, Query(null).GetIdFromSequence("main.seq_nota"));

            // A name with a semicolon or a quote is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Query(null).GetIdFromSequence("seq_nota; drop table x"));
            Assert.Throws<ArgumentException>(() => Query(null).GetIdFromSequence("seq'nota"));
        }

        [Theory]
        [InlineData("detail")]
        [InlineData("main.detail")]
        public void LoadStructTableFromDb(string tableName)
        {
            Execute(DetailTable);
            string pkName = null;
            ListStructTbl list = new ListStructTbl();
            Query(null).LoadStructTableFromDb(tableName, ref pkName, ref list);

            // Primary key columns come joined by commas in key order; names and types are upper
            // case, length and nullability are strings, and non-key columns have a null
            // PrimaryKey.
            Assert.Equal("KODE,NOMOR", pkName);
            Assert.Equal(new[] { "KODE", "NOMOR", "KET" }, list.Item.ConvertAll(f => f.FieldName));
            Assert.Equal(new[] { "VARCHAR2", "NUMBER", "VARCHAR2" }, list.Item.ConvertAll(f => f.FieldType));
            Assert.Equal(new[] { "10", "5", "100" }, list.Item.ConvertAll(f => f.DataLength));
            Assert.Equal(new[] { "N", "N", "Y" }, list.Item.ConvertAll(f => f.IsNull));
            Assert.Equal(new[] { "PK", "PK", null }, list.Item.ConvertAll(f => f.PrimaryKey));
        }

        [Theory]
        [InlineData("select d.kode, d.nomor as urut, d.ket keterangan from detail d", "kode,nomor,ket")]
        [InlineData("select * from detail", "kode,nomor,ket")]
        public void LoadStructTableFromDataReaderMapsTheSelectList(string sql, string mapNames)
        {
            Execute(DetailTable);
            SQLCoreQuery query = Query(sql);
            query.Open();
            ListStructTblFromDataReader list = new ListStructTblFromDataReader();
            query.LoadStructTableFromDataReader(ref list);
            query.Close();

            // MapName is the table column, not the alias, so "nomor as urut" maps to nomor and
            // "ket keterangan" to ket; select * gives the same list.
            Assert.Equal(mapNames, string.Join(",", list.Item.ConvertAll(f => f.MapName)));
            Assert.Equal("True", list.Item[0].PrimaryKey);
            Assert.Equal("False", list.Item[0].DbIsNull);
            Assert.Equal("True", list.Item[2].DbIsNull);
        }

        [Fact]
        public void BlobAndDateFromByteArrays()
        {
            // Covers the ends of the byte range and the step from 127 to 128.
            byte[] data = { 0, 1, 2, 127, 128, 254, 255 };
            Execute("create table berkas (id number(10), isi blob, tanggal date)");
            SQLCoreQuery insert = Query("insert into berkas values (1, :isi, :tanggal)");
            insert.AddParameter("isi", "blob", 0, "isi", data, string.Empty);
            // A date parameter can also be given as the UTF-8 bytes of its text.
            insert.AddParameter("tanggal", "date", 0, "tanggal", UtilPx.StringToByteArray("2026-07-08"), string.Empty);
            insert.ExecuteNonQuery();
            Execute("insert into berkas (id) values (2)");

            SQLCoreQuery read = Query("select isi, tanggal from berkas order by id");
            read.Open();
            Assert.True(read.Read());
            Assert.Equal(data, read.LoadBlobFromField(0));
            Assert.Equal(new DateTime(2026, 7, 8), read.FieldToDateTime("tanggal"));
            Assert.True(read.Read());
            // A row with no blob value gives null, not an empty array.
            Assert.Null(read.LoadBlobFromField(0));
            read.Close();
        }

        [Fact]
        public void UnknownServerNameFallsBackToOracle()
        {
            SQLCoreQuery query = new SQLCoreQuery();
            // An unknown name leaves the server as Oracle with id 0, and Version names Oracle.
            query.ServerName = "MsSql";
            Assert.Equal("Oracle", query.ServerName);
            Assert.Equal(0, query.IdServerName);
            Assert.Equal("v.1.67.01 for Oracle", query.Version);

            // Setting id 1 does select MsSql; Read then returns false on a query that was never
            // opened.
            query.IdServerName = 1;
            Assert.Equal("MsSql", query.ServerName);
            Assert.False(query.Read());
        }
    }
}
