/*
 * Stores a bool as an int XORed with a one-byte key, so the plain value is not kept in memory, and
 * converts implicitly to and from bool. Every read goes through InternalDecrypt. It decodes with
 * the key the value was encrypted under and sets up a default struct as false. When
 * ObscuredCheatingDetector is running, it also compares the result with an unencrypted copy to
 * report tampering. SetNewCryptoKey only changes the static key for new values; an existing
 * instance is re-encrypted only when GetEncrypted is called on it.
 */
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        /// <summary>
        /// Shared by all instances. A key of 0 passed to Encrypt or Decrypt means this key is used
        /// instead.
        /// </summary>
        private static byte cryptoKey = 215;
        /// <summary>
        /// Key that hiddenValue was encrypted with, which can differ from cryptoKey after
        /// SetNewCryptoKey.
        /// </summary>
        private byte currentCryptoKey;
        private int hiddenValue;
        /// <summary>
        /// Plain copy, set only while the detector is running, and checked against the decoded
        /// value on each read.
        /// </summary>
        private bool? fakeValue;
        private bool inited;
        private ObscuredBool(int value)
        {
            this.currentCryptoKey = ObscuredBool.cryptoKey;
            this.hiddenValue = value;
            this.fakeValue = default(bool?);
            this.inited = true;
        }
        public static void SetNewCryptoKey(byte newKey)
        {
            ObscuredBool.cryptoKey = newKey;
        }
        /// <summary>
        /// Re-encrypts under the current static key if that key changed, so the returned int
        /// matches what SetEncrypted expects.
        /// </summary>
        public int GetEncrypted()
        {
            if (this.currentCryptoKey != ObscuredBool.cryptoKey)
            {
                bool value = this.InternalDecrypt();
                this.hiddenValue = ObscuredBool.Encrypt(value, ObscuredBool.cryptoKey);
                this.currentCryptoKey = ObscuredBool.cryptoKey;
            }
            return this.hiddenValue;
        }
        /// <summary>
        /// The int must have been encrypted with the current static key, since it is tagged with
        /// that key without being checked.
        /// </summary>
        public void SetEncrypted(int encrypted)
        {
            this.currentCryptoKey = ObscuredBool.cryptoKey;
            this.hiddenValue = encrypted;
            this.inited = true;
            if (CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.isRunning)
            {
                this.fakeValue = new bool?(this.InternalDecrypt());
            }
        }
        public static int Encrypt(bool value)
        {
            return ObscuredBool.Encrypt(value, 0);
        }
        public static int Encrypt(bool value, byte key)
        {
            if (key == 0)
            {
                key = ObscuredBool.cryptoKey;
            }
            // Example: Encrypt(true, 215) gives 213 ^ 215 = 2, and Decrypt(2, 215) gives 2 ^ 215 =
            // 213, which is not 181, so true.
            int encrypted = (!value) ? 181 : 213;
            encrypted ^= (int)key;
            return encrypted;
        }
        public static bool Decrypt(int value)
        {
            return ObscuredBool.Decrypt(value, 0);
        }
        public static bool Decrypt(int value, byte key)
        {
            if (key == 0)
            {
                key = ObscuredBool.cryptoKey;
            }
            value ^= (int)key;
            // Any value other than 181 after the XOR decodes as true, not only the exact encoding
            // of true.
            return value != 181;
        }
        private bool InternalDecrypt()
        {
            // A default struct has inited false and hiddenValue 0, so it is first set to an
            // encrypted false before decoding.
            if (!this.inited)
            {
                this.currentCryptoKey = ObscuredBool.cryptoKey;
                this.hiddenValue = ObscuredBool.Encrypt(false, ObscuredBool.cryptoKey);
                this.fakeValue = new bool?(false);
                this.inited = true;
            }
            byte key = ObscuredBool.cryptoKey;
            if (this.currentCryptoKey != ObscuredBool.cryptoKey)
            {
                key = this.currentCryptoKey;
            }
            int decrypted = this.hiddenValue;
            decrypted ^= (int)key;
            bool value = decrypted != 181;
            if (CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.isRunning && this.fakeValue != null && value != this.fakeValue && this.fakeValue != null)
            {
                CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.Instance.OnCheatingDetected();
            }
            return value;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is ObscuredBool))
            {
                return false;
            }
            ObscuredBool other = (ObscuredBool)obj;
            // Compares decoded values, so instances encrypted under different keys can still be
            // equal.
            return this.InternalDecrypt() == other.InternalDecrypt();
        }
        public bool Equals(ObscuredBool obj)
        {
            return this.InternalDecrypt() == obj.InternalDecrypt();
        }
        public override int GetHashCode()
        {
            return this.InternalDecrypt().GetHashCode();
        }
        public override string ToString()
        {
            return this.InternalDecrypt().ToString();
        }
        public static implicit operator ObscuredBool(bool value)
        {
            ObscuredBool result = new ObscuredBool(ObscuredBool.Encrypt(value));
            if (CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector.isRunning)
            {
                result.fakeValue = new bool?(value);
            }
            return result;
        }
        public static implicit operator bool(ObscuredBool value)
        {
            return value.InternalDecrypt();
        }
    }
}
