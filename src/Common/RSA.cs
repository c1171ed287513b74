/*
 * Marks the class obsolete, and every member hands its arguments unchanged to the same-named
 * member of Crypto.RSA and returns that result. The class keeps no state of its own. The ref
 * parameters are passed through by ref, so anything Crypto.RSA assigns to them reaches the
 * original caller.
 */
using System;
using System.Security.Cryptography;

namespace VALRELIO.Runtime.Common
{
    /// <summary>
    /// The attribute has no error flag, so uses of this class raise compiler warnings rather than
    /// errors.
    /// </summary>
    [Obsolete("该类已过期，请使用GTP.Runtime.Common.Crypto名字空间下的同名类型")]
    public class RSA
    {
        /// <summary>
        /// Being a const, this value is copied into each calling assembly at compile time and
        /// serves as the default for the algorithm parameters below. A change takes effect in
        /// callers only after they are recompiled.
        /// </summary>
        public const ushort ALGORITHM_3DES = 1;

        // RSA GENERATE KEY
        public static void GenerateKeys(ref string publicKeyXml, ref string privateKeyXml, int keySize = 2048)
        {
            // Both keys come back through the ref parameters. Whatever they held on entry is
            // passed to Crypto.RSA as is.
            Crypto.RSA.GenerateKeys(ref publicKeyXml, ref privateKeyXml, keySize);
        }

        public static void RandomBytes(byte[] byteArray)
        {
            Crypto.RSA.RandomBytes(byteArray);
        }

        public static string Encrypt_3DES(string plainText, ref byte[] KeyAndIV, bool genRandomKey = true)
        {
            // KeyAndIV is forwarded by ref, so any array Crypto.RSA assigns to it is seen by the
            // caller. genRandomKey is forwarded unchanged.
            return Crypto.RSA.Encrypt_3DES(plainText, ref KeyAndIV, genRandomKey);
        }

        public static string Decrypt_3DES(string cipherText, byte[] KeyAndIV)
        {
            return Crypto.RSA.Decrypt_3DES(cipherText, KeyAndIV);
        }

        /// <summary>
        /// The variants ending in 2 take key XML strings, while the plain variants take an
        /// RSACryptoServiceProvider. Each forwards to the Crypto.RSA overload with the same
        /// parameter list.
        /// </summary>
        public static string RSAEncryptLongString2(string plainText, string publicKeyXml, ushort algorithm = ALGORITHM_3DES)
        {
            return Crypto.RSA.RSAEncryptLongString2(plainText, publicKeyXml, algorithm);
        }

        public static string RSAEncryptLongString(string plainText, RSACryptoServiceProvider publicKeyRSAProvider, ushort algorithm = ALGORITHM_3DES)
        {
            return Crypto.RSA.RSAEncryptLongString(plainText, publicKeyRSAProvider, algorithm);
        }

        public static string RSADecryptLongString2(string cipherText, string privateKeyXml)
        {
            return Crypto.RSA.RSADecryptLongString2(cipherText, privateKeyXml);
        }

        public static string RSADecryptLongString(string cipherText, RSACryptoServiceProvider RSAProvider)
        {
            return Crypto.RSA.RSADecryptLongString(cipherText, RSAProvider);
        }

        public static RSACryptoServiceProvider XmlToRSAProvider(string keyXml)
        {
            // Returns the provider that Crypto.RSA builds from the key XML, which is the form the
            // provider-taking overloads here accept.
            return Crypto.RSA.XmlToRSAProvider(keyXml);
        }

        public static byte[] RSAEncrypt2(byte[] dataToEncrypt, string publicKeyXml)
        {
            return Crypto.RSA.RSAEncrypt2(dataToEncrypt, publicKeyXml);
        }

        public static string RSAEncrypt2(string stringToEncrypt, string publicKeyXml)
        {
            return Crypto.RSA.RSAEncrypt2(stringToEncrypt, publicKeyXml);
        }

        public static string RSAEncrypt(string stringToEncrypt, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            return Crypto.RSA.RSAEncrypt(stringToEncrypt, publicKeyRSAProvider);
        }

        public static byte[] RSAEncrypt(byte[] dataToEncrypt, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            return Crypto.RSA.RSAEncrypt(dataToEncrypt, publicKeyRSAProvider);
        }

        public static string RSADecrypt2(string stringToDecrypt, string privateKeyXml)
        {
            return Crypto.RSA.RSADecrypt2(stringToDecrypt, privateKeyXml);
        }

        public static byte[] RSADecrypt2(byte[] dataToDecrypt, string privateKeyXml)
        {
            return Crypto.RSA.RSADecrypt2(dataToDecrypt, privateKeyXml);
        }

        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSACryptoServiceProvider privateKeyRSAProvider)
        {
            return Crypto.RSA.RSADecrypt(DataToDecrypt, privateKeyRSAProvider);
        }

        public static byte[] RSADecryptByteArray(string cipherText, RSACryptoServiceProvider privateKeyRSAProvider)
        {
            // This method and RSAEncryptByteArray are a pair: RSAEncryptByteArray turns bytes into
            // a string, and this method takes such a string back to bytes.
            return Crypto.RSA.RSADecryptByteArray(cipherText, privateKeyRSAProvider);
        }

        public static string RSAEncryptByteArray(byte[] bytes, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            return Crypto.RSA.RSAEncryptByteArray(bytes, publicKeyRSAProvider);
        }
    }
}
