/*
 * Gives each mask's action cooldown in seconds: Red 2, Green 0.5, Yellow 1, and 0 for any other
 * mask.
 */
namespace GLOBALENV
{
    public static class ActionTime
    {
    public static float GetTime(GlobalENV.TypeMask mask) {
        switch(mask)
        {
            case GlobalENV.TypeMask.Red: return 2;
            case GlobalENV.TypeMask.Green: return 0.5f;
            case GlobalENV.TypeMask.Yellow : return 1;
            default: return 0;
        }
    }
    }
}
