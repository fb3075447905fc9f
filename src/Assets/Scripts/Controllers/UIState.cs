// What the screen is doing; UIController.uiState holds it. Main (idle, fishing allowed) must be 0.
public enum UIState
{
    Main = 0,
    PreGame,
    IntroFX,
    Fade,
    Animation,
    AnimationStatic,
    PostAnimation,
    Playing,
    Focused,
    PopUp,
    Menu,
    MenuFullScreen,
    Market,
    Editing,
    EditingBoat,
    LockedZone
}
