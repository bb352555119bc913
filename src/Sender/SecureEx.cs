/*
 * Converts strings to Base64 text and back with a reversible per-byte transform. EncStr reverses
 * the UTF-8 bytes and the key bytes, runs each byte through EncByte with its index and a cycling
 * key byte, then Base64-encodes. DecStr undoes these steps in the opposite order. Null, empty or
 * failing input returns null.
 */
using System;
using System.Text;


namespace SmartAccount.Sender
{
    public class SecureEx
    {

        static byte enc_key = 0xff;

        static byte SwapByteBits(byte b)
        {
            // Swaps the high and low 4 bits, so 0x4A becomes 0xA4. Doing it twice restores the
            // byte, which DecByte relies on.
            return (byte)(((b & 0xF0) >> 4) | ((b & 0xF) << 4));
        }


        static byte EncByte(byte b, int idx, byte k)
        {
            b = SwapByteBits(b);
            b = (byte)((byte)b ^ (byte)enc_key);
            // idx % 250 makes equal bytes at different positions come out differently; position
            // 253 mixes in 3.
            b = (byte)(b ^ (byte)(idx % 250));
            b = (byte)(b ^ k);
            return b;
        }


        /// <summary>
        /// Applies the same XORs in reverse order and swaps last, so each step of EncByte is
        /// cancelled.
        /// </summary>
        static byte DecByte(byte b, int idx, byte k)
        {
            b = (byte)(b ^ k);
            b = (byte)(b ^ (byte)(idx % 250));
            b = (byte)((byte)b ^ (byte)enc_key);
            b = SwapByteBits(b);
            return b;
        }

        static void Reverse(byte[] array)
        {
            if (array == null) { return; }
            for (int i = 0, j = array.Length - 1; j > i; j--, i++)
            {

                byte k = array[j];
                array[j] = array[i];
                array[i] = k;
            }
        }


        public static string EncStr(string s_str, string s_key)
        {
            try
            {
                if (s_str == null || string.IsNullOrEmpty(s_str) ) { return null; }

                byte[] buf = Encoding.UTF8.GetBytes(s_str);
                byte[] key = Encoding.UTF8.GetBytes(s_key);
                int c = 0;

                byte a = 0;

                Reverse(key);
                Reverse(buf);

                for (c = 0; c < buf.Length; c++)
                {
                    // Key bytes cycle: with a 3-byte key, position 4 uses key[1]. An empty key
                    // gives 0, which leaves this step without effect.
                    a = key.Length > 0 ? key[c % key.Length] : (byte)0;
                    buf[c] = EncByte(buf[c], c, a);
                }
                return Convert.ToBase64String(buf);
            }
            catch { }
            return null;
        }


        public static string DecStr(string s_str, string s_key)
        {
            try
            {
                if (s_str == null || string.IsNullOrEmpty(s_str)) { return null; }

                byte[] buf = Convert.FromBase64String(s_str);
                byte[] key = Encoding.UTF8.GetBytes(s_key);
                int c = 0;
                byte a = 0;

                Reverse(key);

                for (c = 0; c < buf.Length; c++)
                {
                    a = key.Length > 0 ? key[c % key.Length] : (byte)0;
                    buf[c] = DecByte(buf[c], c, a);
                }

                // Reversing after decoding matches EncStr reversing before encoding, so position c
                // here is the same c used there.
                Reverse(buf);
                var encoder = System.Text.Encoding.UTF8;
                return encoder.GetString(buf);
            }
            catch { }
            return null;
        }

        public static string getAuth(string auth)
        {
           
            return EncStr(auth, "SECRET_KEY_PLACEHOLDER");


        }
        public static string DgetAuth(string auth)
        {

            return DecStr(auth, "SECRET_KEY_PLACEHOLDER");
            
        }

    }
}
