/*
 * Five LED colours; Green is listed first, so it is the default value.
 */
namespace MelriNo.Forms
{

    public enum LedColorEnum
    {
        Green,
        Red,
        Yellow,
        Blue,
        White
    }

}
