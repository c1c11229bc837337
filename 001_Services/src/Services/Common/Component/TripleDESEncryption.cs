/*
 * Encrypts and decrypts UTF-8 text with Triple DES in two separate schemes. Encrypt and Decrypt
 * build the key from the SecurityKey app setting, either MD5-hashed or as raw bytes, and use ECB
 * with PKCS7 padding to exchange Base64 text. A string from Encrypt decrypts only through Decrypt
 * with the same useHashing flag and setting. The EncryptData and DecryptData overloads instead
 * stream through a CryptoStream with an explicit key and IV, so the key and IV returned by the
 * first EncryptData must be kept for decryption.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
 
namespace Component
{
  public static class TripleDESEncryption
  {
    public static string Encrypt(String toEncrypt, bool useHashing)
    {
 
      // Empty input returns an empty string without reading configuration, and a null argument
      // throws here.
      if (toEncrypt.Length != 0)
      {
 
        byte[] keyArray;
        byte[] resultArray;
 
        byte[] byteData = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
 
        var settingsReader = new System.Configuration.AppSettingsReader();
 
        // GetValue throws when the setting is absent.
        string key = (string)settingsReader.GetValue("SecurityKey", typeof(String));
        // hack due replace of '+' inside sync js
        key = key.Replace(' ', '+');
 
        // MD5 always yields 16 bytes, which is a valid two-key Triple DES key whatever the
        // setting's length. Without hashing, the setting's UTF-8 bytes must number 16 or 24, or
        // assigning tdes.Key throws.
        if (useHashing)
        {
 
          var hashmd5 = new MD5CryptoServiceProvider();
          keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
 
          hashmd5.Clear();
        }
        else
          keyArray = System.Text.Encoding.UTF8.GetBytes(key);
 
        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
 
        tdes.Key = keyArray;
        // ECB needs no IV, which is why Decrypt can rebuild the transform from the key alone.
        // PKCS7 pads to the 8-byte block, so 5 input bytes give 8 (12 Base64 chars) and 8 bytes
        // give 16 (24 chars).
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;
 
        ICryptoTransform cTransform = tdes.CreateEncryptor();
        resultArray = cTransform.TransformFinalBlock(byteData, 0, byteData.Length);
 
        tdes.Clear();
 
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
      }
      else
      {
        return string.Empty;
      }
    }
 
 
 
 
 
 
    //we receive cipherstring
    public static string Decrypt(String cipherString, bool useHashing)
    {
      if (cipherString.Length != 0)
      {
        byte[] keyArray;
        // The input must be valid Base64 or this throws, and the decoded length must be a multiple
        // of 8 for the final block to decrypt.
        byte[] byteData = Convert.FromBase64String(cipherString);
 
        var settingsReader = new System.Configuration.AppSettingsReader();
        string key = (string)settingsReader.GetValue("SecurityKey", typeof(String));
        // hack due replace of '+' inside sync js
        key = key.Replace(' ', '+');
 
        // The flag must match the one used in Encrypt. A different key usually fails the padding
        // check with a CryptographicException.
        if (useHashing)
        {
 
          var hashmd5 = new MD5CryptoServiceProvider();
          keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
          hashmd5.Clear();
        }
        else
        {
          keyArray = System.Text.Encoding.UTF8.GetBytes(key);
        }
 
 
 
 
        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
 
 
 
        tdes.Key = keyArray;
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;
 
        ICryptoTransform cTransform = tdes.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(byteData, 0, byteData.Length);
 
        tdes.Clear();
 
        return System.Text.Encoding.UTF8.GetString(resultArray);
      }
      else
      {
        return string.Empty;
      }
    }
 
 
 
    //
    // TRIPLE DES ENCRYPTION
    //
    public static string EncryptData(String data, out byte[] desKey, out byte[] desIV)
    {
      // Reading the provider's Key and IV generates random values, so each call gets a fresh
      // 24-byte key and 8-byte IV with the default CBC mode and PKCS7 padding.
      MemoryStream outStream = new MemoryStream();
      byte[] plainTextBytes = (new UTF8Encoding()).GetBytes(data);
 
      TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
 
      CryptoStream cs = new CryptoStream(outStream, dsp.CreateEncryptor(), CryptoStreamMode.Write);
      desKey = dsp.Key;
      desIV = dsp.IV;
      cs.Write(plainTextBytes, 0, plainTextBytes.Length);
      // Closing the CryptoStream writes the final padded block, and ToArray still works after the
      // MemoryStream is closed.
      cs.Close();
 
      outStream.Close();
      return Convert.ToBase64String(outStream.ToArray());
    }
 
 
    /// <summary>
    /// Gives the same output format as the overload above, but with a caller-supplied key and IV,
    /// such as those it returned.
    /// </summary>
    public static string EncryptData(byte[] desKey, byte[] desIV, String data)
    {
      MemoryStream outStream = new MemoryStream();
      byte[] plainTextBytes = (new UTF8Encoding()).GetBytes(data);
 
      TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
 
      CryptoStream cs = new CryptoStream(outStream, dsp.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
      cs.Write(plainTextBytes, 0, plainTextBytes.Length);
      cs.Close();
 
      outStream.Close();
      return Convert.ToBase64String(outStream.ToArray());
    }
 
 
 
 
 
 
    public static string DecryptData(String data, byte[] desKey, byte[] desIV)
    {
      MemoryStream outStream = new MemoryStream();
      // Takes Base64 text, whereas the overload below takes the already-decoded cipher bytes.
      byte[] plainTextBytes = Convert.FromBase64String(data);
 
      TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
 
      CryptoStream cs = new CryptoStream(outStream, dsp.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write);
      cs.Write(plainTextBytes, 0, plainTextBytes.Length);
      cs.Close();
 
      outStream.Close();
      return (new UTF8Encoding()).GetString(outStream.ToArray());
 
 
    }
 
    public static string DecryptData(byte[] byteData, byte[] desKey, byte[] desIV)
    {
      MemoryStream outStream = new MemoryStream();
 
      TripleDESCryptoServiceProvider dsp = new TripleDESCryptoServiceProvider();
 
      CryptoStream cs = new CryptoStream(outStream, dsp.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write);
      cs.Write(byteData, 0, byteData.Length);
      cs.Close();
 
      outStream.Close();
      return (new UTF8Encoding()).GetString(outStream.ToArray());
    }
 
  }
}
