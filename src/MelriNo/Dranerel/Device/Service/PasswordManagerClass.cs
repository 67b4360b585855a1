/*
 * Builds password commands as one text line in a shared CommandDataClass: the mode's keyword,
 * optionally followed by a password and a new password, separated by single spaces. Every
 * SetCommand overload clears the previous result and text id first.
 */
namespace MelriNo.Dranerel.Device.Service
{
    public class PasswordManagerClass
    {
        private CommandDataClass commandData;

        public PasswordManagerClass()
        {
            commandData = new CommandDataClass();
        }

        public CommandDataClass CommandData
        {
            get { return commandData; }
        }

        public string State { get; set; }

        public PasswordModeEnum Mode { get; set; }

        public void SetCommand()
        {
            commandData.Clear();
            commandData.Command = Mode.Command();
        }

        public void SetCommand(string password)
        {
            commandData.Clear();
            commandData.Command = string.Format("{0} {1}", Mode.Command(), password);
        }

        public void SetCommand(string password, string newPassword)
        {
            commandData.Clear();
            // For example, mode ChangePw with old "a" and new "b" yields "NewPw a b".
            commandData.Command = string.Format("{0} {1} {2}", Mode.Command(), password, newPassword);
        }
    }

    public static class PasswordModeEnumClass
    {
        /// <summary>
        /// Unlisted modes map to an empty keyword, which gives an empty command or one that starts
        /// with a space.
        /// </summary>
        public static string Command(this PasswordModeEnum mode)
        {
            string s = "";

            switch (mode)
            {
                case PasswordModeEnum.Logon: s = "Logon"; break;
                case PasswordModeEnum.Logoff: s = "Logoff"; break;
                case PasswordModeEnum.ChangePw: s = "NewPw"; break;
                case PasswordModeEnum.Lock: s = "Lock"; break;
                case PasswordModeEnum.Free: s = "Free"; break;
                case PasswordModeEnum.State: s = "PwState"; break;
            }

            return s;
        }
    }
}
