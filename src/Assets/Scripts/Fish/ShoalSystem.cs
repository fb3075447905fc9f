/*
 * Keeps at most one special shoal per zone in saved prefs: a type (-1 for none), remaining uses, a
 * position on the bar and the time of the last change. The delay, uses and type weights come from
 * server values. Initialize must run first. CheckTime, at most once per second, gives a new shoal
 * to each unlocked empty zone whose last change is at least shoalDelay old. ConsumeShoal counts
 * the uses down and empties the zone.
 */
using Belnoren;
using UnityEngine;

// Bancos de peces: cada zona puede tener un banco especial de un tipo, en un punto de la barra de pesca y con unos usos.
// Al agotarse, otro aparece en esa zona pasado shoalDelay.
public static class ShoalSystem
{
	public enum ShoalType { Wood = 0, Coins = 1, Shells = 2, Relic = 3 }

	public static PrefInt[] shoalTypes;			// -1 = sin banco
	public static PrefInt[] shoalUses;
	private static PrefFloat[] shoalPositions;	// 0..1 en la barra de pesca
	private static PrefLong[] shoalTimes;		// último cambio: aparición o agotamiento

	private static ServerInt r_shoalDelay;
	private static ServerInt r_shoalUses;
	private static ServerInt[] r_shoalWeights;	// probabilidad de cada tipo: madera, monedas, conchas, reliquia
	private static long lastCheck;

	public static void Initialize()
	{
		// Later calls return here, so the prefs and server values are created only once.
		if(shoalTypes != null) return;

		// The default delay is 3600 seconds.
		r_shoalDelay = new ServerInt("shoalDelay", 60 * 60);
		r_shoalUses = new ServerInt("shoalUses", 3);
		// The default weights follow ShoalType order: wood, coins, shells, relic.
		int[] weights = new int[] { 40, 40, 15, 5 };
		r_shoalWeights = new ServerInt[weights.Length];
		for(int i = 0; i < weights.Length; i++) r_shoalWeights[i] = new ServerInt("shoalWeight" + i, weights[i]);

		shoalTypes = new PrefInt[GeneralStats.maxZones];
		shoalUses = new PrefInt[GeneralStats.maxZones];
		shoalPositions = new PrefFloat[GeneralStats.maxZones];
		shoalTimes = new PrefLong[GeneralStats.maxZones];
		for(int i = 0; i < shoalTypes.Length; i++)
		{
			shoalTypes[i] = new PrefInt("shoalType" + i, Pref.MergeType.Local, -1);
			shoalUses[i] = new PrefInt("shoalUses" + i, Pref.MergeType.Local, 0);
			shoalPositions[i] = new PrefFloat("shoalPosition" + i, Pref.MergeType.Local, 0.5f);
			shoalTimes[i] = new PrefLong("shoalTime" + i, Pref.MergeType.Local, -1);
			// A zone with no stored time gets the current time, so its first shoal comes one delay
			// later.
			if(shoalTimes[i].content < 0) shoalTimes[i].SetValue(Tools.NowSeconds());
		}
	}

	public static void CheckTime()
	{
		long now = Tools.NowSeconds();
		// lastCheck holds a whole second, so other calls within that second are skipped. This also
		// returns if Initialize has not run.
		if(shoalTypes == null || now == lastCheck) return;
		lastCheck = now;

		int unlocked = GeneralStats.GetZonesUnlocked();
		for(int i = 0; i < shoalTypes.Length && i < unlocked; i++)
		{
			// A stored time in the future is pulled back to now, and the delay then counts from
			// now.
			if(shoalTimes[i].content > now) shoalTimes[i].SetValue(now); // viajes en el tiempo
			// Example: a shoal emptied at 1000 with a delay of 3600 is replaced once now reaches
			// 4600.
			if(!HasShoal(i) && now - shoalTimes[i].content >= r_shoalDelay.content) NewShoalAtZone(i, now);
		}
	}

	public static void NewShoalAtZone(int _zone, long _now)
	{
		float[] probs = new float[r_shoalWeights.Length];
		for(int i = 0; i < probs.Length; i++) probs[i] = r_shoalWeights[i].content;
		// When RelicSystem.RelicsLeftZone is false, the relic weight is zeroed.
		if(!RelicSystem.RelicsLeftZone(_zone)) probs[(int)ShoalType.Relic] = 0;

		int type = Fishing.GetProbArray(probs);
		shoalTypes[_zone].SetValue(type);
		// A relic shoal gets one use; other types get r_shoalUses, which is 3 by default.
		shoalUses[_zone].SetValue(type == (int)ShoalType.Relic ? 1 : r_shoalUses.content);
		// Positions stay within 0.1 to 0.9 on the bar.
		shoalPositions[_zone].SetValue(Random.Range(0.1f, 0.9f));
		shoalTimes[_zone].SetValue(_now);
	}

	public static bool HasShoal(int _zone)
	{
		return shoalTypes[_zone].content >= 0 && shoalUses[_zone].content > 0;
	}

	public static ShoalType TypeShoal(int _zone)
	{
		return (ShoalType)shoalTypes[_zone].content;
	}

	public static int UsesShoal(int _zone)
	{
		return shoalUses[_zone].content;
	}

	public static float PositionShoal(int _zone)
	{
		return shoalPositions[_zone].content;
	}

	public static void ConsumeShoal(int _zone)
	{
		shoalUses[_zone].Add(-1);
		// When uses run out, the type is cleared and the time is stamped, which starts the delay
		// that CheckTime waits for.
		if(shoalUses[_zone].content <= 0)
		{
			shoalTypes[_zone].SetValue(-1);
			shoalTimes[_zone].SetValue(Tools.NowSeconds());
		}
	}
}
