namespace Component
{
    /// Kelas dasar komponen database
    public class DbComponent
    {
        /// String koneksi ke database
        public string ConnectString { get; set; }

        /// Perintah SQL yang dijalankan
        public string SQLText { get; set; }
    }
}
