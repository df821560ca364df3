/// <summary>
/// Bit tests on a BitArray that copy its bits into 32-bit ints. All returns true for an empty
/// array, compares each full word with 0 or -1, and compares the last word with expected shifted
/// right by -Length (masked to Length mod 32), so that only the used bits count. For example, with
/// 40 bits set to true, the last word must equal expected &gt;&gt; 24. Any is All of the opposite
/// value negated, so it is false when empty. CountSet sums a parallel bit count per word that adds
/// bit pairs, then nibbles, then bytes.
/// </summary>
public static class BitArrayExtensions
{
    public static bool Any(this System.Collections.BitArray bits, bool value)
    {
        return !bits.All(!value);
    } // method Any

    public static bool All(this System.Collections.BitArray bits, bool value)
    {
        if (bits.Length == 0) {
            return true;
        }
        int[] array = new int[bits.Length + 31 >> 5];
        bits.CopyTo(array, 0);
        int num = array.Length - 1;
        int expected = value ? -1 : 0;
        for (int i = 0; i < num; i++) {
            if (array[i] != expected) {
                return false;
            }
        }
        uint num2 = (uint) expected >> -bits.Length;
        return array[num] == (int) num2;
    } // method All

    public static int CountSet(this System.Collections.BitArray bits)
    {
        int[] array = new int[bits.Length + 31 >> 5];
        bits.CopyTo(array, 0);
        int num = 0;
        foreach (int num2 in array) {
            int num3 = num2 - (num2 >> 1 & 1431655765);
            num3 = (num3 & 858993459) + (num3 >> 2 & 858993459);
            num3 = num3 + (num3 >> 4) & 252645135;
            num3 = num3 * 16843009 >> 24;
            num += num3;
        }
        return num;
    } // method CountSet
} // class BitArrayExtensions
