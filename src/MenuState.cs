// Which full-screen menu MenuController has open; a menu opens only while Hidden.
public enum MenuState { Hidden, RelicMenu, ClosetMenu, StoreMenu, QuestMenu, CatsClosetMenu, MapMenu, OptionsMenu, GiftsMenu }
