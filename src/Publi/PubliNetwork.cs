namespace Belnoren
{
	// Base de cada red de anuncios que Publi usa
	public abstract class PubliNetwork
	{
		public abstract void Initialize(bool _consent);
		public abstract void SetConsent(bool _consent);
		public abstract bool RewardedReady();
		public abstract bool InterstitialReady();
		public abstract void ShowRewarded(System.Action<bool> _onEnd);	// _onEnd(recompensado)
		public abstract void ShowInterstitial(System.Action _onEnd);
	}
}
