/*
 * Resolves an integer id to a text using a fixed table of literals and a key shared by all calls.
 * The static constructor runs first, deriving an eight-char key and a 53-slot cache. GetString
 * maps the id to a slot and returns a cached string when one exists. Otherwise it XORs each char
 * of the slot's literal with a key char picked by char position plus id, then caches and returns
 * the result.
 */
namespace PdfConversion
{
    internal sealed class StringTableOne
    {
        /// <summary>
        /// Derived once from eight bytes; because every char is at most 0xFFF, decoding alters only
        /// the low twelve bits of each literal char.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// Slots 0 to 52 each get one entry; null means the slot has not been decoded.
        /// </summary>
        private static readonly string[] cache;
        internal static string GetString(int id)
        {
            // Valid ids XOR with this constant to 0..52; any other id makes the cache read throw
            // IndexOutOfRangeException. For example id 1958999595 maps to slot 0.
            int slot = id ^ 1958999595;
            string text;
            // A stored string is returned directly, so the switch and loop run only once per slot
            // in the usual case.
            if ((text = cache[slot]) != null)
                return text;
            // Slots lacking a case, such as 2 to 6, 34 to 36, 38 or 45, leave text null, so
            // encoded.Length below throws NullReferenceException.
            switch (slot)
            {
                default: text = null; break;
                case 0: text = "\u0B1D\u0B86\u0022\u0AC4\u0D57"; break;
                case 1: text = "\u06AD\u0B50\u0BB3F\u0AD2\u0D3E\u08C6\u0D96\u069C\u0B56\u0BB1\u000F\u0AEC\u0D1F\u08A0\u0DDB\u068C\u0B4B\u0BA2F\u0AE0\u0D1F\u08A0\u0DDF\u0697\u0B51\u0BA2\u000F\u0AE3\u0D16\u08E9\u0DCC\u069C\u0B5C\u0BF6\u0004\u0AE7\u0D1C\u08EF\u0DC4\u069C\u0B18\u0BA2\u000E\u0AE7\u0D5A\u08D0\u0DD9\u068A\u0B4C\u0B85\u0005\u0AF0\u0D13\u08F0\u0DC2\u06D9\u0B5D\u0BB8\u0001\u0AEB\u0D14\u08E5\u0D98"; break;
                case 7: text = "\u0B92\u005C\u0AF9\u0D4A\u08BA\u0D86\u06C9\u0B08\u0BE6\u001B\u0AF9\u0D4B\u08BA\u0D86\u06C9\u0B45\u0BADT\u0AB8\u0D4A\u08B0\u0DCB\u0682\u0B0B\u0BECV\u0AB2\u0D07\u08FB\u0D82\u06C3\u0B08\u0BE6\u001B\u0AF9\u0D4F\u08BA\u0D86\u06C9\u0B45"; break;
                case 8: text = "\u0B6C\u0BAF\u0016\u0AE7"; break;
                case 9: text = "\u06A9\u0B7C\u0B90"; break;
                case 10: text = "\u0DF1\u06AA\u0B08"; break;
                case 11: text = "\u08FB\u0D86\u0684\u0B18\u0BB1l"; break;
                case 12: text = "\u0D21"; break;
                case 13: text = "\u0AF9\u0D4A\u08FD\u0D96\u0682\u0B09\u0BABF\u0AF9\u0D48\u08FD\u0D96\u0682\u0B0B\u0BABF\u0AF9\u0D4E\u08FD\u0D96\u0682\u0B0D\u0BABF\u0AE1\u0D70"; break;
                case 14: text = "\u0022\u0AD1"; break;
                case 15: text = ""; break;
                case 16: text = "\u0B7B\u0BE41"; break;
                case 17: text = "\u06D5"; break;
                case 18: text = "\u0D85\u06BD\u0B7A\u0B91"; break;
                case 19: text = "\u08D3\u0DF5"; break;
                case 20: text = "\u0D3E\u08E5\u0DC0\u0690\u0B5B\u0BB34\u0AC5\u0D38"; break;
                case 21: text = "\u0AC1"; break;
                case 22: text = "5"; break;
                case 23: text = "\u0B92'"; break;
                case 24: text = "\u0B4A\u0BB1"; break;
                case 25: text = "\u0682\u0B08\u0BABF\u0AF9\u0D4B\u08FD\u0D96\u0682\u0B0A\u0BABF\u0AF0\u0D1D"; break;
                case 26: text = "\u0DF8\u0696\u0B56\u0BB3"; break;
                case 27: text = "\u08F0"; break;
                case 28: text = "\u0D46\u08BF\u0DCE\u0694\u0B54\u0BF6\u0010\u0AE7\u0D08\u08F3\u0DDF\u0696\u0B56\u0BEBD\u0AB3\u0D54\u08B0\u0D94\u06C6\u0B06"; break;
                case 29: text = "\u0AA1"; break;
                case 30: text = "\u000A\u0AE7\u0D1C\u08F4"; break;
                case 31: text = "\u0BA5\u0013\u0AE0"; break;
                case 32: text = "\u0B4E\u0BB3\u0014\u0AF6\u0D13\u08E3\u0DD7\u0695\u0B15\u0BB7\u000A\u0AEB\u0D1D\u08EE\u0D8C\u068A\u0B4D\u0BB4]"; break;
                case 33: text = "\u06A9\u0B59\u0BA5\u0015\u0AF5\u0D15\u08F2\u0DD2"; break;
                case 37: text = "\u0ACE\u0D1F\u08F6\u0DD3\u0695"; break;
                case 39: text = "\u0B92\u0003\u0AE4\u0D1B\u08F5\u0DDA\u068D\u0B7B\u0BB9\u000B\u0AF2\u0D08\u08E5\u0DC5\u068A\u0B51\u0BB9\u0008"; break;
                case 40: text = "\u0B71\u0BB8\u0005\u0AD0\u0D1F\u08EE\u0DD2"; break;
                case 41: text = "\u06AA\u0B59\u0BA0\u0003\u0ACF\u0D1B\u08EA\u0DD9\u068B"; break;
                case 42: text = "\u0DE5\u0698\u0B4E\u0BB3+\u0AEB\u0D14\u08EF\u0DC4"; break;
                case 43: text = "\u08D2\u0DD3\u068A\u0B57\u0BBA\u0013\u0AF6\u0D13\u08EF\u0DD8\u06CA\u0B7C"; break;
                case 44: text = "\u0D2A\u08F2\u0DDF\u0697\u0B4C\u0B84\u0003\u0AF1\u0D15\u08EC\u0DC3\u068D\u0B51\u0BB9\u0008\u0ADA"; break;
                case 46: text = "\u005C"; break;
                case 47: text = "\u0B8E+\u0AD2"; break;
                case 48: text = "\u0B08\u0BEC2\u0AEB\u0D0E\u08EC\u0DD3"; break;
                case 49: text = "\u06C9\u0B02\u0B9D\u0003\u0AFB\u0D0D\u08EF\u0DC4\u069D\u0B4B"; break;
                case 50: text = "\u0D86\u06C3\u0B7B\u0BA4\u0003\u0AE3\u0D0E\u08E9\u0DD9\u0697\u0B7C\u0BB7\u0012\u0AE7"; break;
                case 51: text = "\u08B0\u0D8C\u06AD\u0B4A\u0BB7\u0016\u0AF2\u0D1F\u08E4"; break;
                case 52: text = "\u0D55"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // Stored before the return so the next call for this id is a cache hit; two threads
            // missing at once each write an equal string.
            cache[slot] = decoded;
            return decoded;
        }
        static StringTableOne()
        {
            // One key char per byte gives the eight-char key whose length GetString uses as
            // modulus.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // Masking keeps value in 0..255, and XOR with the value shifted left four bits
                // gives at most 0xFFF; for example 0x12 turns into 0x120 ^ 0x12 = 0x132.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // 53 entries cover the highest case, 52; all begin null.
            cache = new string[53];
        }
    }
}
