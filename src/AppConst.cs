/*
 * Holds the app-wide currency code, a read-only static string set to JPY.
 */
using UnityEngine;

public class AppConst
{
    public static readonly string CurrencyCode = "JPY";
}
