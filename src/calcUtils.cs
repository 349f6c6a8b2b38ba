using System;

public static class calcUtils
{
    static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    /// <summary>
    /// Short label for money, gems and costs: whole numbers below 1000, then at most one decimal with
    /// K, M, B or T. For example, 160 stays 160, 1500 gives 1.5K and 2000000 gives 2M.
    /// </summary>
    public static string FormatNumber(double number)
    {
        int step = 0;
        while (Math.Abs(number) >= 1000 && step < suffixes.Length - 1)
        {
            number /= 1000;
            step++;
        }
        if (step == 0)
            return Math.Floor(number).ToString("0");
        return (Math.Floor(number * 10) / 10).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + suffixes[step];
    }
}
