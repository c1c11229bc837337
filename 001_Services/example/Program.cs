/*
 * Runs a small console demo against the database file named on the command line, using
 * SQLCoreQuery for every statement. It creates a table and a sequence, inserts three hard-coded
 * rows whose ids come from that sequence, then reads all rows back ordered by id and prints them.
 * Each statement uses its own SQLCoreQuery object, configured by setting ConnectString and SQLText
 * before it is executed.
 */
using System;
using Component;

namespace Example
{
    /// Contoh SQLCoreQuery: buat tabel, isi beberapa baris dengan parameter dan id dari sequence, lalu baca kembali
    public class Program
    {
        public static void Main(string[] args)
        {
            // Exactly one argument, the database file, is required; with none or several, only the
            // usage text is printed.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: ServicesExample.exe <database file>");
                return;
            }
            string connectString = "Data Source=" + args[0];

            Execute(connectString, "create table pegawai (id number(10) primary key, nama varchar2(50) not null, lahir date)");
            Execute(connectString, "create sequence seq_pegawai");

            // Each row pairs a name with a birth date written as yyyy-MM-dd text; GetLength(0) is
            // 3, so the loop inserts three rows.
            string[,] data = { { "Budi", "1980-01-31" }, { "Sari", "1985-06-15" }, { "Andi", "1990-12-01" } };
            for (int i = 0; i < data.GetLength(0); i++)
            {
                SQLCoreQuery insert = new SQLCoreQuery();
                insert.ConnectString = connectString;
                insert.SQLText = "insert into pegawai (id, nama, lahir) values (:id, :nama, :lahir)";
                // The id is drawn from seq_pegawai before the insert runs and is passed as text;
                // the first argument of each AddParameter matches a :id, :nama or :lahir
                // placeholder in SQLText.
                insert.AddParameter("id", "number", 10, "id", insert.GetIdFromSequence("seq_pegawai").ToString(), string.Empty);
                insert.AddParameter("nama", "varchar2", 50, "nama", data[i, 0], string.Empty);
                insert.AddParameter("lahir", "date", 0, "lahir", data[i, 1], string.Empty);
                insert.ExecuteNonQuery();
            }

            SQLCoreQuery query = new SQLCoreQuery();
            query.ConnectString = connectString;
            query.SQLText = "select id, nama, lahir from pegawai order by id";
            query.Open();
            // Each printed line is id, name and birth date, for example Budi's row ends in
            // 1980-01-31.
            while (query.Read())
                Console.WriteLine(query.FieldToInt("id") + " " + query.FieldToString("nama") + " " +
                    query.FieldToDateTime("lahir").ToString("yyyy-MM-dd"));
            query.Close();
        }

        /// <summary>
        /// Runs one statement that returns no rows, here the create statements, on a fresh
        /// SQLCoreQuery.
        /// </summary>
        private static void Execute(string connectString, string sql)
        {
            SQLCoreQuery command = new SQLCoreQuery();
            command.ConnectString = connectString;
            command.SQLText = sql;
            command.ExecuteNonQuery();
        }
    }
}
