/*
 * Redeems gift codes. Redeem checks the code locally, then fetches the list of live codes, and on
 * a match Give records the code and pays its prize. Used codes are kept in one local pref as a
 * comma-separated list, so a code pays only once. Results reach the Code screen, when it is open,
 * through its Failure and Success.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

// Códigos regalo: la función web "codes" devuelve los códigos vivos con su premio, p. ej. {"GATOS": {"coins": 500, "wood": 200}}.
// Errores ("codeerrors"): 0 código no válido, 1 ya usado, 2 sin conexión.
public static class CodeStats
{
    public const string codesUrl = "https://functions.example/codes";
    private static PrefString usedCodes;
    /// <summary>
    /// True from the request until its final callback, which blocks overlapping redeems.
    /// </summary>
    private static bool redeeming;

    public static void Initialize()
    {
        if (usedCodes == null)
        {
            usedCodes = new PrefString("usedCodes", Pref.MergeType.Local, string.Empty);
        }
    }

    public static void Redeem(string _code)
    {
        Initialize();
        if (redeeming) return;
        // Commas are refused because they separate the entries in usedCodes.
        if (string.IsNullOrEmpty(_code) || _code.Contains(","))
        {
            Failure(0);
            return;
        }
        // Padding with commas matches whole entries only: with usedCodes 'AB,C', code 'B' is not
        // found.
        if (("," + usedCodes.content + ",").Contains("," + _code + ","))
        {
            Failure(1);
            return;
        }

        redeeming = true;
        bool answered = false;
        GCenter.ReadFirebaseWS(codesUrl, (string _text) =>
        {
            answered = true;
            Dictionary<string, Dictionary<string, int>> codes = null;
            try { codes = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, int>>>(_text); }
            catch (JsonException) { }

            Dictionary<string, int> prize;
            // Unparseable text or an unknown key is reported as not valid; the lookup is
            // case-sensitive.
            if (codes == null || !codes.TryGetValue(_code, out prize)) Failure(0);
            else Give(_code, prize);
        }, (bool _success) =>
        {
            // Reported as no connection only if the text callback never ran.
            if (!answered) Failure(2);
            redeeming = false;
        });
    }

    private static void Failure(int _error)
    {
        if (Code.instance != null) Code.instance.Failure(_error);
    }

    private static void Give(string _code, Dictionary<string, int> _prize)
    {
        // The first code is stored alone, and each later one is added after a comma.
        usedCodes.SetValue(usedCodes.content.Length == 0 ? _code : usedCodes.content + "," + _code);

        // A missing key leaves 0, so a prize may pay just coins or just wood.
        int coins, wood;
        _prize.TryGetValue("coins", out coins);
        _prize.TryGetValue("wood", out wood);
        GeneralStats.AddCoins(coins);
        GeneralStats.AddWood(wood);

        // When there is nothing positive to show, Success is told there is no popup.
        bool hasPopup = coins > 0 || wood > 0;
        if (hasPopup)
        {
            UIController.instance.queue.Add(delegate
            {
                MelvovexAudio.WEvent("popup", 0, 1, 1);
                PopupPool.Instance.ReusePopup<ResourcesPopup>().PrepareFor(coins, wood, ResourcesPopup.RewardLocation.Code);
            });
        }
        if (Code.instance != null) Code.instance.Success(hasPopup);
    }
}
