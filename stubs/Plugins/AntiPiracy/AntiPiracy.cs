// Stand-in for the AntiPiracy licence-check plug-in (third-party): the licence check stays in force. A copy
// counts as genuine (IsPirateCopy false) only once the store's licence service vouches for it, and there is
// none here, so this copy is never reported genuine.
public static class AntiPiracy
{
    public static bool IsPirateCopy()
    {
        return true;
    }
}
