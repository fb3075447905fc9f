/*
 * Adapts the IronSource SDK to PubliNetwork through one shared instance. The first Initialize
 * hooks the SDK's reward and close events and starts the SDK; later calls only pass consent on.
 * The callback given to ShowRewarded or ShowInterstitial is held until the matching close event,
 * which takes it, clears it and calls it once. A reward event that arrives before the close sets
 * the flag that the rewarded callback receives.
 */
namespace Belnoren
{
	// Red de anuncios IronSource (LevelPlay)
	public class Publi_IronSource : PubliNetwork
	{
		// STATIC //
		public static readonly Publi_IronSource instance = new Publi_IronSource();

		private const string appKey = "sailorcats_android";

		// INSTANCE //
		private bool initialized = false;
		private bool rewarded = false;
		private System.Action<bool> onVideoEnd = null;
		private System.Action onInterstitialEnd = null;

		public override void Initialize(bool _consent)
		{
			// Set before the initialized check, so consent reaches the SDK ahead of init on the
			// first call and is updated again on every later call.
			IronSource.Agent.setConsent(_consent);
			if (initialized) return;

			IronSourceEvents.onRewardedVideoAdRewardedEvent += delegate { rewarded = true; };
			IronSourceEvents.onRewardedVideoAdClosedEvent   += VideoClosed;
			IronSourceEvents.onInterstitialAdClosedEvent    += InterstitialClosed;
			IronSource.Agent.init(appKey);
			IronSource.Agent.loadInterstitial();
			initialized = true;
		}

		public override void SetConsent(bool _consent)  { IronSource.Agent.setConsent(_consent); }
		public override bool RewardedReady()            { return initialized && IronSource.Agent.isRewardedVideoAvailable(); }
		public override bool InterstitialReady()        { return initialized && IronSource.Agent.isInterstitialReady(); }

		public override void ShowRewarded(System.Action<bool> _onEnd)
		{
			// Cleared here so that a reward from an earlier video does not carry over into this
			// one.
			rewarded = false;
			onVideoEnd = _onEnd;
			IronSource.Agent.showRewardedVideo();
		}

		public override void ShowInterstitial(System.Action _onEnd)
		{
			onInterstitialEnd = _onEnd;
			IronSource.Agent.showInterstitial();
		}

		private void VideoClosed()
		{
			System.Action<bool> end = onVideoEnd;
			// Cleared before the call, so a repeated close event finds null and does nothing.
			onVideoEnd = null;
			if (end != null) end(rewarded);
		}

		private void InterstitialClosed()
		{
			System.Action end = onInterstitialEnd;
			onInterstitialEnd = null;
			if (end != null) end();
			// A new interstitial is requested after each close, because InterstitialReady stays
			// false until one is loaded.
			IronSource.Agent.loadInterstitial();
		}
	}
}
