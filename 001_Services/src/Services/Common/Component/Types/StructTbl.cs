/*
 * Plain holders for column descriptions, each with a list wrapper that appends. StructTbl and
 * ListStructTbl describe columns of a database table; StructTblFromDataReader and its list
 * describe columns as a data reader reports them. Every value is kept as a string.
 */
namespace Component
{
    using System.Collections.Generic;

    /// Struktur field tabel dari database
    public class StructTbl
    {
        /// <summary>
        /// Lengths, nullability and key flags are stored as text, so callers must parse them to use
        /// them as numbers or booleans.
        /// </summary>
        public string FieldName;
        public string FieldType;
        public string DataLength;
        public string IsNull;
        public string FieldSubType;
        public string PrimaryKey;
    }

    /// Daftar struktur field tabel
    public class ListStructTbl
    {
        /// <summary>
        /// Created with the object, so Add works at once; Add appends in call order and keeps
        /// duplicates and null entries.
        /// </summary>
        public List<StructTbl> Item = new List<StructTbl>();

        public void Add(StructTbl aStructTbl)
        {
            Item.Add(aStructTbl);
        }
    }

    /// Struktur field dari data reader
    public class StructTblFromDataReader
    {
        /// <summary>
        /// MaxLength, NumericPrecision and NumericScale are strings too, as is DbIsNull.
        /// </summary>
        public string FieldName;
        public string FieldType;
        public string MaxLength;
        public string NumericPrecision;
        public string NumericScale;
        public string DbIsNull;
        public string Unique;
        public string PrimaryKey;
        public string MapName;
    }

    /// Daftar struktur field dari data reader
    public class ListStructTblFromDataReader
    {
        public List<StructTblFromDataReader> Item = new List<StructTblFromDataReader>();

        public void Add(StructTblFromDataReader aStructTblFromDataReader)
        {
            Item.Add(aStructTblFromDataReader);
        }
    }
}
