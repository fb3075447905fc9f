/*
 * Shows ads through the PubliNetwork array given to Initialize, which must run first because it
 * also creates the remote interstitial delay. Rewarded videos go to the first network whose
 * RewardedReady is true, and interstitials to the first whose InterstitialReady is true. The
 * public onVideo and onInterstitial flags are set while an ad is on screen and cleared by the
 * network's end callback; either flag blocks both kinds of ad. Consent is passed to every network
 * at Initialize and again whenever Legal calls back through ChangedConsent.
 */
using System;

namespace Belnoren
{
	// Fachada de anuncios: vídeos con recompensa e intersticiales sobre las redes registradas.
	// Cualquier compra quita los intersticiales (noadsPref, la clave "noads" que GeneralStats registra).
	public static class Publi
	{
		// STATIC //
		private static PubliNetwork[] networks = new PubliNetwork[0];
		private static ServerInt r_interstitialDelay;
		private static long lastInterstitial = 0;

		public static bool onVideo          = false;
		public static bool onInterstitial   = false;

		public static PrefBool noadsPref    { get { return SaveCentral.GetPref("noads") as PrefBool; } }
		public static bool noads            { get { return noadsPref.content; } }
		public static bool ready            { get { return Rewarded() != null; } }

		public static void Initialize(PubliNetwork[] _networks)
		{
			networks = _networks;
			// A remote int with the key interstitialDelay and a default of 120. It is compared
			// with differences of Tools.NowSeconds().
			r_interstitialDelay = new ServerInt("interstitialDelay", 120);
			foreach (PubliNetwork network in networks) network.Initialize(Legal.consented);
			Legal.Register(ChangedConsent);
		}

		private static void ChangedConsent()
		{
			foreach (PubliNetwork network in networks) network.SetConsent(Legal.consented);
		}

		private static PubliNetwork Rewarded()
		{
			foreach (PubliNetwork network in networks) if (network.RewardedReady()) return network;
			return null;
		}

		public static void ShowRewardedAd(Action _onRewarded, Action _onStart = null, Action _onEnd = null)
		{
			PubliNetwork network = Rewarded();
			// A request made while any ad is on screen is dropped without a word, and neither
			// _onStart nor _onEnd runs.
			if (network == null || onVideo || onInterstitial) return;

			onVideo = true;
			if (_onStart != null) _onStart();
			network.ShowRewarded(delegate(bool _rewarded)
			{
				onVideo = false;
				if (_rewarded && _onRewarded != null) _onRewarded();
				// Runs after _onRewarded and whether or not the video rewarded, so callers can
				// restore their state here in both cases.
				if (_onEnd != null) _onEnd();
			});
		}

		// _forced (el de reliquia) no espera interstitialDelay desde el anterior
		public static bool ShowInterstitial(bool _forced)
		{
			if (noads || onVideo || onInterstitial) return false;
			// With a delay of 120 and the last interstitial at 1000, a call at 1100 gives 100 <
			// 120 and returns false, while a call at 1120 goes on. Because lastInterstitial starts
			// at 0, the first unforced call passes.
			if (!_forced && Tools.NowSeconds() - lastInterstitial < r_interstitialDelay.content) return false;

			foreach (PubliNetwork network in networks)
			{
				if (network.InterstitialReady())
				{
					onInterstitial = true;
					// Stamped for forced interstitials too, so a forced one restarts the wait for
					// the next unforced one.
					lastInterstitial = Tools.NowSeconds();
					network.ShowInterstitial(delegate { onInterstitial = false; });
					return true;
				}
			}
			return false;
		}
	}
}
