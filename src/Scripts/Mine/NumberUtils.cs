/// <summary>
/// Number helpers. One left-pads an integer's decimal text with zeros to a minimum length, so 7
/// with 3 gives "007". The other swaps two floats by reference.
/// </summary>
public class NumberUtils
{
    public NumberUtils()
    {
    }

    public static string FillWithZeros(int pNumber, int pZeros)
    {
        string result = pNumber.ToString();
        int lackingZeros = pZeros - result.Length;
        for (int i = 0; i < lackingZeros; i++)
        {
            result = "0" + result;
        }
        return result;
    }

    public static void swap(ref float n1, ref float n2)
    {
        float tmp = n1;
        n1 = n2;
        n2 = tmp;
    }
}
