/*
 * Turns a switching direction into display text. NormallyClose gives the normally-closed text, and
 * every other value, NormallyOpen included, gives the normally-open text.
 */
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.LorsaRo {
    //##########################################################################

    public class HelperClass {

        public static string ToString(SwitchingDirectionEnum value) {
            string result;
            if (value == SwitchingDirectionEnum.NormallyClose) {
                result = Texts.NormallyClose;
            } else {
                result = Texts.NormallyOpen;
            }

            return result;
        }
    }

    //##########################################################################

}
