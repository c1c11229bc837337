/*
 * Checks that TripleDESEncryption gives the original text back: Encrypt and Decrypt with and
 * without key hashing, empty text in both directions, and EncryptData with key and IV returned as
 * out values and then passed back in.
 */
using System;
using Component;
using Xunit;

namespace BackEnd.Tests
{
    public class TripleDESEncryptionTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EncryptThenDecryptGivesTheTextBack(bool useHashing)
        {
            // The non-ASCII character checks that the text encoding survives the round trip.
            string cipher = TripleDESEncryption.Encrypt("Rahasia negara: 123 é", useHashing);

            Assert.NotEqual("Rahasia negara: 123 é", cipher);
            Assert.Equal("Rahasia negara: 123 é", TripleDESEncryption.Decrypt(cipher, useHashing));
        }

        [Fact]
        public void EmptyTextStaysEmpty()
        {
            Assert.Equal(string.Empty, TripleDESEncryption.Encrypt(string.Empty, true));
            Assert.Equal(string.Empty, TripleDESEncryption.Decrypt(string.Empty, true));
        }

        [Fact]
        public void EncryptDataThenDecryptDataGivesTheTextBack()
        {
            byte[] key, iv;
            string cipher = TripleDESEncryption.EncryptData("Data sangat rahasia", out key, out iv);

            Assert.Equal("Data sangat rahasia", TripleDESEncryption.DecryptData(cipher, key, iv));
            // DecryptData takes the cipher as a Base64 string or as its decoded bytes.
            Assert.Equal("Data sangat rahasia", TripleDESEncryption.DecryptData(Convert.FromBase64String(cipher), key, iv));

            // This overload takes the key and IV from the first call instead of making new ones.
            string again = TripleDESEncryption.EncryptData(key, iv, "Data lain");
            Assert.Equal("Data lain", TripleDESEncryption.DecryptData(again, key, iv));
        }
    }
}
