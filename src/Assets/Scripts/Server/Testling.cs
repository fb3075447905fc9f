// Hidden test-mode counter: Options.ClickVersion counts taps on the version label down through it.
public static class Testling {
	public static int active = 0 ;
}
