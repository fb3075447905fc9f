// Graphics settings. ReducedFilters: the low-end variant (fewer effects); it also picks the
// special event's tuning and the month's seasonal skin. Full filters unless set.
public static class GraphicManager
{
    public static bool ReducedFilters = false;
}
