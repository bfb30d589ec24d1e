/*
 * Resolves ids to strings in the same way as the other string tables. An id is XORed into a slot,
 * and the slot's literal is XORed character by character against a key built in the static
 * constructor. The result is stored in a 51-entry cache, so later calls with the same id return it
 * directly. The key bytes and the id constant match the other tables; only the encoded entries and
 * the cache size differ.
 */
namespace PdfConversion
{
    internal sealed class StringTableTwo
    {
        /// <summary>
        /// Filled by the static constructor before first use, then only read by GetString.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// Indexed by slot; valid slots run from 0 to 50, matching the length set in the static
        /// constructor.
        /// </summary>
        private static readonly string[] cache;
        internal static string GetString(int id)
        {
            // Any id whose XOR result falls outside 0 to 50 makes the cache read below throw
            // IndexOutOfRangeException.
            int slot = id ^ 1958999595;
            string text;
            if ((text = cache[slot]) != null)
                return text;
            switch (slot)
            {
                // Id 1958999597 differs from the constant only in its low three bits (101 against
                // 011), giving slot 6. Slot 6 has no case, so text stays null and reading its
                // Length below throws.
                default: text = null; break;
                case 0: text = "\u0B1D\u0B86\u0022\u0AC4\u0D57"; break;
                case 1: text = "\u06AD\u0B50\u0BB3F\u0AD2\u0D15\u08F3\u0DC2\u06AA\u0B5B\u0BA4\u000F\u0AF2\u0D0E\u08A0\u0DD3\u0697\u0B5F\u0BBF\u0008\u0AE7\u0D5A\u08E9\u0DC5\u06D9\u0B56\u0BB9\u0012\u0AA2\u0D13\u08EE\u0DDF\u068D\u0B51\u0BB7\u000A\u0AEB\u0D00\u08E5\u0DD2\u06C2\u0B18\u0BB5\u0007\u0AEE\u0D16\u08A0\u0DFF\u0694\u0B7F\u0BB3\u0007\u0AF0\u0D2A\u08C4\u0DF0\u06D7\u0B71\u0BB8\u000F\u0AF6\u0D13\u08E1\u0DDA\u0690\u0B42\u0BB3F\u0AE4\u0D13\u08F2\u0DC5\u068D\u0B16"; break;
                case 2: text = "\u0D99"; break;
                case 3: text = "\u08C9\u0DDB\u0698\u0B5F\u0BB3!\u0AE7\u0D1B\u08F2\u0D96\u06A9\u0B7C\u0B90"; break;
                case 8: text = "\u0B6B\u0BA3\u0004\u0AE8"; break;
                case 9: text = "\u06A9\u0B4A\u0BB9\u0005\u0AD1\u0D1F\u08F4"; break;
                case 10: text = "\u0DE5\u068C\u0B5A\u0BA2\u001F\u0AF2\u0D1F"; break;
                case 11: text = "\u08E3\u0DD7"; break;
                case 12: text = "\u0D3F\u08F8\u0DC2\u06BE\u0B6B\u0BA2\u0007\u0AF6\u0D1F"; break;
                case 13: text = "\u0AF9\u0D4A\u08FD\u0D96\u0682\u0B09\u0BABF\u0AF9\u0D48\u08FD\u0D96\u0682\u0B0B\u0BABF\u0AF9\u0D4E\u08FD\u0D96\u0682\u0B0D\u0BABF\u0AE1\u0D70"; break;
                case 14: text = "\u001D\u0AB2\u0D07\u08A0\u0DCD\u06C8\u0B45\u0BF6\u000A\u0A88"; break;
                case 15: text = "\u0B95\u000A\u0AED\u0D09\u08E5\u0DD2\u06B8\u0B4A\u0BA4\u0009\u0AF5"; break;
                case 16: text = "\u0B7B\u0BE41"; break;
                case 17: text = "\u06C3"; break;
                case 18: text = "\u0DE5\u068C\u0B5A\u0BA2\u001F\u0AF2\u0D1F"; break;
                case 19: text = "\u08D3\u0DF5"; break;
                case 20: text = "\u0D28\u08EF\u0DC2\u0698\u0B4C\u0BB3"; break;
                case 21: text = "\u0ACB\u0D39"; break;
                case 22: text = "%"; break;
                case 23: text = "\u0B92'"; break;
                case 25: text = "\u06AB\u0B7B"; break;
                case 26: text = "\u0DC5\u068D\u0B41\u0BBA\u0003"; break;
                case 27: text = "\u088A"; break;
                case 28: text = "\u0D46\u08AF\u0DC6\u06C7\u0B04\u0BA6F\u0AE6\u0D13\u08F2\u0D8B\u06DB\u0B54\u0BA2\u0014\u0AA0\u0D44"; break;
                case 29: text = "\u0AE4\u0D15\u08EE\u0DC2\u06D4\u0B5E\u0BB7\u000B\u0AEB\u0D16\u08F9"; break;
                case 30: text = "\u0000\u0AED\u0D14\u08F4\u0D9B\u068A\u0B4C\u0BAF\u000A\u0AE7"; break;
                case 31: text = "\u0BA2\u0003\u0AFA\u0D0E\u08AD\u0DD7\u0695\u0B51\u0BB1\u0008"; break;
                case 32: text = "\u0B4D\u0BB8\u0002\u0AE7\u0D08\u08EC\u0DDF\u0697\u0B5D"; break;
                case 33: text = "\u069A\u0B5D\u0BB8\u0012\u0AE7\u0D08"; break;
                case 34: text = "\u0DD0\u0696\u0B56\u0BA2K\u0AF1\u0D0E\u08F9\u0DDA\u069C\u0B02\u0BBF\u0012\u0AE3\u0D16\u08E9\u0DD5\u06C2"; break;
                case 35: text = "\u08C8\u0DD3\u0695\u0B4E\u0BB3\u0012\u0AEB\u0D19\u08E1"; break;
                case 39: text = "\u0BA6\u0015"; break;
                case 40: text = "\u0B6A\u0BB3\u0015\u0AED\u0D16\u08F5\u0DC2\u0690\u0B57\u0BB8?"; break;
                case 42: text = "\u0DC6\u069D\u0B5E"; break;
                case 43: text = "\u08D3\u0DDB\u0696\u0B57\u0BA2\u000E\u0AC4\u0D16\u08E1\u0DD1\u068A"; break;
                case 44: text = "\u0D33\u08EE\u0DD5\u06AB\u0B5D\u0BB8\u0002"; break;
                case 46: text = "\u0022\u0AE7\u0D09\u08E3\u0DC4\u0690\u0B48\u0BA2\u000F\u0AED\u0D14"; break;
                case 47: text = "\u0BFAF"; break;
                case 48: text = "\u0B50\u0BA2\u0012\u0AF2\u0D40\u08AF\u0D99\u0689\u0B4D\u0BA4\u000A\u0AAC\u0D15\u08F2\u0DD1\u06D6\u0B5C\u0BB5I\u0AE7\u0D16\u08E5\u0DDB\u069C\u0B56\u0BA2\u0015\u0AAD\u0D4B\u08AE\u0D87\u06D6\u0B64\u0BB5\u0014\u0AE7\u0D1B\u08F4\u0DD9\u068B"; break;
                case 49: text = "\u0691\u0B4C\u0BA2\u0016\u0AB8\u0D55\u08AF\u0DD8\u068A\u0B16\u0BB7\u0002\u0AED\u0D18\u08E5\u0D98\u069A\u0B57\u0BBBI\u0AFA\u0D1B\u08F0\u0D99\u06C8\u0B16\u0BE6I\u0ADE\u0D39\u08F2\u0DD3\u0698\u0B4C\u0BB9\u0014\u0AD6\u0D15\u08EF\u0DDA\u06A5\u0B6E\u0BB7\u000A\u0AF7\u0D1F"; break;
                case 50: text = "\u0DDE\u068D\u0B4C\u0BA6\u005C\u0AAD\u0D55\u08EE\u0DC5\u06D7\u0B59\u0BB2\u0009\u0AE0\u0D1F\u08AE\u0DD5\u0696\u0B55\u0BF9\u001E\u0AE3\u0D0A\u08AF\u0D87\u06D7\u0B08\u0BF9:\u0ACF\u0D15\u08E4\u0DDF\u069F\u0B41\u0B92\u0007\u0AF6\u0D1F\u08DC\u0DE0\u0698\u0B54\u0BA3\u0003"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // The store runs only after decoding finishes, so a throw above it leaves the slot
            // null and the next call for that id tries again.
            cache[slot] = decoded;
            return decoded;
        }
        static StringTableTwo()
        {
            // These are the same bytes as in the other tables, so all three derive the same eight
            // key characters.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // Casting keeps only the low 16 bits; because value is at most 255, value << 4 is
                // at most 4080, and nothing is lost.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // One entry for each slot from 0 to 50, the highest case being 50.
            cache = new string[51];
        }
    }
}
