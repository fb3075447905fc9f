// What a ScrollerCell shows (set from its meta by the page fillers).
public enum ScrollerCellType { Blank, Cat, Skin }
