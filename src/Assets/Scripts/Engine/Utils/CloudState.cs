// The cloud save's state as SocialManager.GetCloudState reports it.
public enum CloudState { AllOk, NoInternet, Error, NoGameCenter }
