// Stand-in for the carrier billing SDK (China Mobile's, reached with product codes such as "006") that the game's
// purchases go through. No store can be reached here, so every payment answers unpaid. Only the tests may set Paid.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

public static class CarrierBilling
{
    internal static bool Paid { get; set; }

    public static void Pay(string code, Action<string, bool> onResult)
    {
        onResult(code, Paid);
    }
}
