/*
 * Maps an integer id to a text through a fixed table and a key. The static constructor builds an
 * eight-char key and a 55-slot cache before the first Lookup runs. Lookup turns the id into a slot
 * and returns the cached string if there is one. Otherwise it takes the slot's literal, XORs each
 * char with a key char chosen by position and id, and stores the result so later calls with that
 * id reuse it.
 */
namespace PdfConversion
{
    internal sealed class PrimaryStrings
    {
        /// <summary>
        /// Filled once from the eight bytes in the static constructor; each char lies in 0..0xFFF,
        /// so the XOR in Lookup changes at most the low twelve bits of a char.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// One entry per slot, 0 to 54; null means the slot has not been decoded yet.
        /// </summary>
        private static readonly string[] cache;
        internal static string Lookup(int id)
        {
            // The id must XOR with this constant to 0..54, or the cache read below throws
            // IndexOutOfRangeException; for example id 1958999595 gives slot 0, and id 1958999591
            // gives slot 12.
            int slot = id ^ 1958999595;
            string text;
            // A hit returns the stored string without reaching the switch or the key.
            if ((text = cache[slot]) != null)
                return text;
            // Slots with no case, such as 4 to 11, leave text null, and reading its Length below
            // then throws NullReferenceException.
            switch (slot)
            {
                default: text = null; break;
                case 0: text = "\u0B1D\u0B86\u0022\u0AC4\u0D57"; break;
                case 1: text = "\u06AD\u0B50\u0BB3F\u0AD2\u0D15\u08F3\u0DC2\u06AA\u0B5B\u0BA4\u000F\u0AF2\u0D0E\u08A0\u0DD3\u0697\u0B5F\u0BBF\u0008\u0AE7\u0D5A\u08E9\u0DC5\u06D9\u0B56\u0BB9\u0012\u0AA2\u0D13\u08EE\u0DDF\u068D\u0B51\u0BB7\u000A\u0AEB\u0D00\u08E5\u0DD2\u06C2\u0B18\u0BB5\u0007\u0AEE\u0D16\u08A0\u0DFF\u0694\u0B7F\u0BB3\u0007\u0AF0\u0D2A\u08C4\u0DF0\u06D7\u0B71\u0BB8\u000F\u0AF6\u0D13\u08E1\u0DDA\u0690\u0B42\u0BB3F\u0AE4\u0D13\u08F2\u0DC5\u068D\u0B16"; break;
                case 2: text = "\u0D99"; break;
                case 3: text = ""; break;
                case 12: text = "\u0D2E"; break;
                case 13: text = "\u0ACF"; break;
                case 14: text = "%\u0AED\u0D17\u08ED\u0DD3\u0697\u0B4C"; break;
                case 15: text = "\u0B9D\u0003\u0AFB"; break;
                case 16: text = "\u0B08\u0BF6!\u0A88"; break;
                case 17: text = "\u0682\u0B08\u0BABF\u0AC5\u0D70"; break;
                case 18: text = "\u0DCD\u06C9\u0B45\u0BF6"; break;
                case 19: text = "\u08FB\u0D86\u0684\u0B18\u0BADW\u0AFF\u0D5A\u08FB\u0D84\u0684\u0B18\u0BADU\u0AFF\u0D5A\u08FB\u0D82\u0684\u0B18\u0BADS\u0AFF\u0D5A\u08E3\u0DBC"; break;
                case 21: text = "\u0ACD\u0D0A\u08E5\u0DD8\u06B8\u0B4A\u0BA4\u0009\u0AF5"; break;
                case 22: text = "J"; break;
                case 23: text = "\u0BED"; break;
                case 24: text = "\u0B7B"; break;
                case 25: text = "\u06AD\u0B41\u0BA6\u0003"; break;
                case 26: text = "\u0DE5\u068C\u0B5A\u0BA2\u001F\u0AF2\u0D1F"; break;
                case 27: text = "\u08C3\u0DE5"; break;
                case 28: text = "\u0D28\u08EF\u0DC2\u0698\u0B4C\u0BB3"; break;
                case 29: text = "\u0AC6"; break;
                case 30: text = "0\u0AE7\u0D08\u08F4\u0DDF\u069A\u0B5D\u0BA5"; break;
                case 31: text = "\u0B98\u0009\u0AEC\u0D1F"; break;
                case 32: text = "\u0B04\u0BB4\u0009\u0AE6\u0D03\u08A0\u0DCE\u0694\u0B54\u0BB8\u0015\u0ABF\u0D58\u08E8\u0DC2\u068D\u0B48\u0BECI\u0AAD\u0D0D\u08F7\u0DC1\u06D7\u0B4F\u0BE5H\u0AED\u0D08\u08E7\u0D99\u06C8\u0B01\u0BEF_\u0AAD\u0D02\u08E8\u0DC2\u0694\u0B54\u0BF4"; break;
                case 33: text = "\u06D9\u0B40\u0BB0\u0007\u0AB8\u0D09\u08F0\u0DD3\u069A\u0B05\u0BF4T\u0AAC\u0D4A\u08AE\u0D84\u06DB"; break;
                case 34: text = "\u0D90\u0698\u0B55\u0BA6]"; break;
                case 35: text = "\u08E9\u0DC2\u0698\u0B54\u0BBF\u0005"; break;
                case 36: text = "\u0D0C\u08E5\u0DC4\u068D\u0B51\u0BB5\u0007\u0AEE\u0D57\u08E1\u0DDA\u0690\u0B5F\u0BB8\u005C\u0AF1\u0D0F\u08F0\u0DD3\u068B\u0B03"; break;
                case 37: text = "\u0AE4\u0D15\u08EE\u0DC2\u06D4\u0B4B\u0BBF\u001C\u0AE7\u0D40\u08FB\u0D86\u0684\u0B48\u0BA2]"; break;
                case 45: text = "\u0AD2\u0D1B\u08E7\u0DD3\u06B1\u0B5D\u0BBF\u0001\u0AEA\u0D0E"; break;
                case 46: text = ",\u0AED\u0D18\u08CF\u0DC6\u068D\u0B51\u0BB9\u0008\u0AF1\u0D3C\u08E9\u0DDA\u069C"; break;
                case 50: text = "\u0DE5\u0694\u0B57\u0BB9\u0012\u0AEA\u0D3C\u08EC\u0DD7\u069E\u0B4B"; break;
                case 51: text = "\u08D4\u0DDE\u069C\u0B18\u0BA4\u0003\u0AF1\u0D15\u08EC\u0DC3\u068D\u0B51\u0BB9\u0008\u0AA2\u0D19\u08E1\u0DD8\u0697\u0B57\u0BA2F\u0AE0\u0D1F\u08A0\u0DC4\u069C\u0B48\u0BA4\u0003\u0AF1\u0D1F\u08EE\u0DC2\u069C\u0B5C\u0BF6\u0007\u0AF1\u0D5A\u08E1\u0D96\u068B\u0B59\u0BA2\u000F\u0AED\u0D5A\u08EF\u0DD0\u06D9\u0B51\u0BB8\u0012\u0AE7\u0D1D\u08E5\u0DC4\u068A\u0B16"; break;
                case 52: text = "\u0D33\u08F4\u0DD3\u0694"; break;
                case 53: text = "\u0AE1\u0D08\u08E5\u0DD7\u068D\u0B57\u0BA4"; break;
                case 54: text = "\u0015\u0AD0\u0D3D\u08C2\u0D98\u0690\u0B5B\u0BB5"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // Stored before returning, so later calls hit the check above; concurrent misses on
            // one slot each decode and store an equal string.
            cache[slot] = decoded;
            return decoded;
        }
        static PrimaryStrings()
        {
            // Each byte becomes one key char, so the key has 8 chars and the modulo in Lookup
            // cycles through 0..7.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // The mask keeps value in 0..255; XOR with the value shifted left four bits gives
                // at most 0xFFF, for example 0x12 becomes 0x120 ^ 0x12 = 0x132.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // Sized 55 to cover the highest case, 54; every entry starts null.
            cache = new string[55];
        }
    }
}
