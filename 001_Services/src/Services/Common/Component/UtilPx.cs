namespace Component
{
    using System.Text;

    /// Fungsi bantu konversi
    public static class UtilPx
    {
        /// Ubah string menjadi array byte
        public static byte[] StringToByteArray(string Value)
        {
            return Encoding.UTF8.GetBytes(Value);
        }

        /// Ubah array byte menjadi string
        public static string ByteArrayToString(byte[] Value)
        {
            return Encoding.UTF8.GetString(Value);
        }
    }
}
