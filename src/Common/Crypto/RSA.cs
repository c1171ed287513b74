/*
 * Provides RSA key generation and encryption, plus a hybrid scheme for text too long for one RSA
 * block. The hybrid path encrypts the UTF-16 text under a fresh random 3DES key and IV. It then
 * RSA-encrypts a 50-byte header made of a 2-byte algorithm code, the 16-byte MD5 of the text and
 * the 32-byte key and IV, and joins both Base64 parts with '|'. Decryption reverses these steps
 * and rejects output whose MD5 differs from the one in the header. The overloads ending in 2 turn
 * key XML into a provider through XmlToRSAProvider before delegating.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace VALRELIO.Runtime.Common.Crypto
{
    public class RSA
    {
        /// <summary>
        /// Code written into the first two bytes of the hybrid header; it is the only value
        /// RSAEncryptLongString and RSADecryptLongString accept.
        /// </summary>
        public const ushort ALGORITHM_3DES = 1;

        /// <summary>
        /// 使用RSA算法生成公私秘钥
        /// </summary>
        public static void GenerateKeys(ref string publicKeyXml, ref string privateKeyXml, int keySize = 2048)
        {
            // The private XML carries the private parameters as well as the public ones and is
            // what decryption needs; the public XML holds only what encryption needs.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);

            privateKeyXml = rsa.ToXmlString(true);
            publicKeyXml = rsa.ToXmlString(false);
        }

        public static void RandomBytes(byte[] byteArray)
        {
            // Fills the whole array in place from the cryptographic random generator, so the
            // array's length decides how many bytes are produced.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(byteArray);
            }
        }

        /// <summary>
        /// 使用TripleDES算法生成32字节的KeyAndIV，并利用该KeyAndIV密钥进行加密
        /// KeyAndIV的原始长度为32，其中前24个字符作为Key，后8个字符作为IV
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="genRandomKey">是否产生随机秘钥</param>
        /// <returns></returns>
        public static string Encrypt_3DES(string plainText,ref byte[] KeyAndIV,bool genRandomKey = true)
        {
            // KeyAndIV is split so that bytes 0-23 form the 24-byte 3DES key and bytes 24-31 form
            // the 8-byte IV.
            byte[] Key = new byte[24];
            byte[] IV = new byte[8];

            //对数据进行加密
            if (genRandomKey)
            {
                // A new array replaces the caller's reference, so through the ref parameter the
                // caller receives the key and IV it needs to decrypt.
                KeyAndIV = new byte[32];
                RandomBytes(KeyAndIV);
            }
            else
            {
                // A supplied key must hold exactly the 32 bytes that are split below.
                if (KeyAndIV.Length != 32)
                    throw new Exception("KeyAndIV 长度必须为32");
            }

            Array.Copy(KeyAndIV, 0, Key, 0, 24);
            Array.Copy(KeyAndIV, 24, IV, 0, 8);
            // Encoding.Unicode gives two bytes per char, and Decrypt_3DES decodes with the same
            // encoding.
            byte[] byteText = Encoding.Unicode.GetBytes(plainText);

            TripleDESCryptoServiceProvider serviceProvider = new TripleDESCryptoServiceProvider();
            ICryptoTransform tf = serviceProvider.CreateEncryptor(Key, IV);
            // TransformFinalBlock pads up to the 8-byte block size, so "abc" (6 bytes) yields 8
            // bytes of cipher text and 12 Base64 characters.
            byte[] byteEncryText = tf.TransformFinalBlock(byteText, 0, byteText.Length);
            tf.Dispose();

            return Convert.ToBase64String(byteEncryText, Base64FormattingOptions.None);
        }
        /// <summary>
        /// 使用TripleDES算法，利用传入的KeyAndIV 进行解密
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="KeyAndIV"></param>
        /// <returns></returns>
        public static string Decrypt_3DES(string cipherText, byte[] KeyAndIV)
        {
            // Requires the same 32-byte key-then-IV layout that Encrypt_3DES produces.
            if (KeyAndIV.Length != 32)
            {
                throw new Exception("Key And IV total length must be 32");
            }
            byte[] byteCipherText = Convert.FromBase64String(cipherText);
            byte[] Key = new byte[24];
            byte[] IV = new byte[8];

            Array.Copy(KeyAndIV, 0, Key, 0, 24);
            Array.Copy(KeyAndIV, 24, IV, 0, 8);

            TripleDESCryptoServiceProvider serviceProvider = new TripleDESCryptoServiceProvider();

            ICryptoTransform tf = serviceProvider.CreateDecryptor(Key, IV);
            var byteDecryptedText = tf.TransformFinalBlock(byteCipherText, 0, byteCipherText.Length);

            // Decodes as UTF-16 to mirror the encoding used in Encrypt_3DES.
            return System.Text.Encoding.Unicode.GetString(byteDecryptedText);
        }

        public static string RSAEncryptLongString2(string plainText,string publicKeyXml,ushort algorithm = ALGORITHM_3DES)
        {
            return RSAEncryptLongString(plainText, XmlToRSAProvider(publicKeyXml), algorithm);
        }

        public static string RSAEncryptLongString(string plainText, RSACryptoServiceProvider publicKeyRSAProvider, ushort algorithm = ALGORITHM_3DES)
        {
            if(algorithm != ALGORITHM_3DES)
                throw new Exception("目前不支持该加密算法：" + algorithm);

            // BitConverter writes the ushort in the machine's byte order, and RSADecryptLongString
            // reads it back with BitConverter.ToUInt16, so both ends must share that order.
            byte[] byteAlgorithm = BitConverter.GetBytes(algorithm);
            // The MD5 is taken over the same UTF-16 bytes that get encrypted and is checked again
            // after decryption.
            byte[] byteMD5 = _cryptoMD5(plainText, Encoding.Unicode);

            // Only a starting value; Encrypt_3DES is called with genRandomKey true and swaps in a
            // new 32-byte array.
            byte[] keyAndIV = new byte[1];
            string strEncrypted = string.Empty;
            if (algorithm == ALGORITHM_3DES)
            {
                strEncrypted = Encrypt_3DES(plainText, ref keyAndIV, true);
            }

            //拼接字节
            byte[] byteData = new byte[2 + 16 + keyAndIV.Length];
            // Header layout: bytes 0-1 algorithm, 2-17 MD5, 18-49 key and IV, 50 bytes in all,
            // which stays under the 116-byte limit of RSAEncrypt.
            Array.Copy(byteAlgorithm, 0, byteData, 0, byteAlgorithm.Length);
            Array.Copy(byteMD5, 0, byteData, byteAlgorithm.Length, byteMD5.Length);
            Array.Copy(keyAndIV, 0, byteData, byteAlgorithm.Length + byteMD5.Length, keyAndIV.Length);

            // Only the short header goes through RSA; the text itself can be any length because it
            // travels in the 3DES part.
            string s3DES_RSA = Convert.ToBase64String(RSAEncrypt(byteData, publicKeyRSAProvider), Base64FormattingOptions.None);

            // Base64 never contains '|', so the separator splits the two parts unambiguously.
            return s3DES_RSA + "|" + strEncrypted;
        }

        public static string RSADecryptLongString2(string cipherText, string privateKeyXml)
        {
            return RSADecryptLongString(cipherText, XmlToRSAProvider(privateKeyXml));
        }

        public static string RSADecryptLongString(string cipherText,RSACryptoServiceProvider RSAProvider)
        {
            // Input without '|' gives a single part, and then parts[1] throws
            // IndexOutOfRangeException.
            string[] parts = cipherText.Split('|');
            string strRSA = parts[0];
            string str3DES = parts[1];

            byte[] byteCipherText = RSADecrypt(Convert.FromBase64String(strRSA), RSAProvider);
            var algorithm = BitConverter.ToUInt16(byteCipherText, 0);

            if (algorithm != ALGORITHM_3DES)
                throw new Exception("目前不支持该加密算法：" + algorithm);

            // Everything from byte 18 on is the key and IV; for a header from RSAEncryptLongString
            // that is 50 - 18 = 32 bytes, the length Decrypt_3DES requires.
            byte[] key3DES = new byte[byteCipherText.Length - 18];
            Array.Copy(byteCipherText, 18, key3DES, 0, key3DES.Length);

            byte[] originalCrypto = new byte[16];
            Array.Copy(byteCipherText, 2, originalCrypto, 0, 16);
            // The stored hash is formatted as 32 uppercase hex digits without dashes, the same
            // form _cryptoMD5_Hex returns, so a plain string compare works.
            string strMD5 = BitConverter.ToString(originalCrypto).Replace("-", "").ToUpper();

            string result = string.Empty;
            if (algorithm == ALGORITHM_3DES)
            {
                result = Decrypt_3DES(str3DES, key3DES);
            }

            // The decrypted text is hashed again; if the 3DES part does not match the header, the
            // call throws instead of returning text.
            if (strMD5 != _cryptoMD5_Hex(result, Encoding.Unicode))
            {
                throw new Exception("要解密的数据未通过验证，可能被篡改！");
            }

            return result;
        }

        /// <summary>
        /// 私有函数md5
        /// </summary>
        /// <param name="S"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        private static byte[] _cryptoMD5(string S, Encoding encoding)
        {
            // Returns the raw 16-byte digest placed in the header.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            var hashData = md5.ComputeHash(encoding.GetBytes(S));

            return hashData;
        }

        private static string _cryptoMD5_Hex(string S, Encoding encoding)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            var hashData = md5.ComputeHash(encoding.GetBytes(S));

            // BitConverter.ToString gives pairs such as "0A-FF"; removing the dashes leaves 32 hex
            // characters.
            return BitConverter.ToString(hashData).Replace("-", "").ToUpper();
        }

        /// <summary>
        /// 私钥格式：XML
        /// </summary>
        /// <param name="keyXml"></param>
        /// <returns></returns>
        public static RSACryptoServiceProvider XmlToRSAProvider(string keyXml)
        {
            // UseMachineKeyStore is static, so this setting applies process-wide to every provider
            // created afterwards.
            RSACryptoServiceProvider.UseMachineKeyStore = false;
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();

            // The XML decides what the provider can do: public-only XML allows Encrypt, while XML
            // with private parameters also allows Decrypt.
            provider.FromXmlString(keyXml);

            return provider;
        }

        /// <summary>
        /// RSA公钥加密，字符最大字节数为116
        /// 字符最大长度为，一个汉子=两个英文字母=一个字符，所以为58
        /// </summary>
        /// <param name="dataToEncrypt"></param>
        /// <param name="publicKeyXml"></param>
        /// <returns></returns>
        public static byte[] RSAEncrypt2(byte[] dataToEncrypt, string publicKeyXml)
        {
            return RSAEncrypt(dataToEncrypt, XmlToRSAProvider(publicKeyXml));
        }

        public static string RSAEncrypt2(string stringToEncrypt, string publicKeyXml)
        {
            return RSAEncrypt(stringToEncrypt, XmlToRSAProvider(publicKeyXml));
        }

        public static string RSAEncrypt(string stringToEncrypt, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            // With UTF-16 every char takes two bytes, so 58 chars make 116 bytes, the limit of the
            // byte overload.
            if (stringToEncrypt.Length > 58)
            {
                throw new Exception("要加密的字符串长度不能大于58(即占用字节数不能大于116)");
            }
            byte[] encryptedData = RSAEncrypt(Encoding.Unicode.GetBytes(stringToEncrypt), publicKeyRSAProvider);
            return Convert.ToBase64String(encryptedData, Base64FormattingOptions.None);
        }

        public static byte[] RSAEncrypt(byte[] dataToEncrypt, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            // The 116-byte cap stays within the PKCS#1 v1.5 limit of key length in bytes minus 11,
            // which is 117 for a 1024-bit key.
            if (dataToEncrypt.Length > 116)
            {
                throw new Exception("要加密的字节数组长度不能大于116");
            }
            RSACryptoServiceProvider.UseMachineKeyStore = false;
            // Passing false selects PKCS#1 v1.5 padding rather than OAEP; RSADecrypt uses the same
            // setting.
            return publicKeyRSAProvider.Encrypt(dataToEncrypt, false);
        }

        public static string RSADecrypt2(string stringToDecrypt, string privateKeyXml)
        {
            // Reverses RSAEncrypt(string): Base64 decode, RSA decrypt, then UTF-16 decode.
            byte[] byteData = RSADecrypt2(Convert.FromBase64String(stringToDecrypt), privateKeyXml);

            return Encoding.Unicode.GetString(byteData);
        }

        public static byte[] RSADecrypt2(byte[] dataToDecrypt, string privateKeyXml)
        {
            return RSADecrypt(dataToDecrypt, XmlToRSAProvider(privateKeyXml));
        }

        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSACryptoServiceProvider privateKeyRSAProvider)
        {
            RSACryptoServiceProvider.UseMachineKeyStore = false;

            // Decrypting needs a provider loaded with private key parameters.
            return privateKeyRSAProvider.Decrypt(DataToDecrypt, false);
        }

        /// <summary>
        /// 解密Base64格式的密文，返回字节数组
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="privateKeyRSAProvider"></param>
        /// <returns></returns>
        public static byte[] RSADecryptByteArray(string cipherText, RSACryptoServiceProvider privateKeyRSAProvider)
        {
            // Base64 counterpart of RSAEncryptByteArray.
            byte[] byteCipherText = Convert.FromBase64String(cipherText);
            return RSADecrypt(byteCipherText, privateKeyRSAProvider);
        }

        public static string RSAEncryptByteArray(byte[] bytes, RSACryptoServiceProvider publicKeyRSAProvider)
        {
            // Subject to the same 116-byte limit as RSAEncrypt.
            byte[] byteCipherText = RSAEncrypt(bytes, publicKeyRSAProvider);
            return Convert.ToBase64String(byteCipherText, Base64FormattingOptions.None);
        }
    }
}
