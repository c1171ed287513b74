/*
 * Round-trips strings through the Crypto RSA helper: the long-string scheme, whose cipher holds an
 * RSA part and a 3DES part split by '|', plain RSA for short text, and 3DES with a key it
 * generates.
 */
using System;
using Xunit;
using CryptoRSA = VALRELIO.Runtime.Common.Crypto.RSA;

namespace VALRELIO.Runtime.Common.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void LongString_RoundTripsThroughRsaAnd3Des()
        {
            string publicKey = null, privateKey = null;
            // GenerateKeys fills both XML key strings through ref; the public key loads as a
            // 2048-bit provider.
            CryptoRSA.GenerateKeys(ref publicKey, ref privateKey);
            Assert.Equal(2048, CryptoRSA.XmlToRSAProvider(publicKey).KeySize);
            var text = new string('长', 500) + " long text";

            var cipher = CryptoRSA.RSAEncryptLongString2(text, publicKey);
            Assert.Equal(text, CryptoRSA.RSADecryptLongString2(cipher, privateKey));

            byte[] otherKey = null;
            // The RSA part is kept but the 3DES part is replaced by text under another key, and
            // decryption must throw.
            var tampered = cipher.Split('|')[0] + "|" + CryptoRSA.Encrypt_3DES("other", ref otherKey);
            Assert.ThrowsAny<Exception>(() => CryptoRSA.RSADecryptLongString2(tampered, privateKey));
            // The extra argument 2 must make encryption throw.
            Assert.ThrowsAny<Exception>(() => CryptoRSA.RSAEncryptLongString2(text, publicKey, 2));
        }

        [Fact]
        public void RsaAnd3Des_RoundTrip_AndObsoleteClassForwards()
        {
            string publicKey = null, privateKey = null;
#pragma warning disable 0618
            // Warning 0618 is off so the obsolete RSA class can be called. It must decrypt what
            // the Crypto class encrypted.
            RSA.GenerateKeys(ref publicKey, ref privateKey);
            Assert.Equal("short", RSA.RSADecrypt2(CryptoRSA.RSAEncrypt2("short", publicKey), privateKey));
#pragma warning restore 0618

            byte[] key = null;
            var cipher = CryptoRSA.Encrypt_3DES("secret", ref key);
            // The generated 3DES key comes back as 32 bytes. Any other key must make decryption
            // throw.
            Assert.Equal(32, key.Length);
            Assert.Equal("secret", CryptoRSA.Decrypt_3DES(cipher, key));
            Assert.ThrowsAny<Exception>(() => CryptoRSA.Decrypt_3DES(cipher, new byte[16]));
        }
    }
}
