namespace MelriNo.Dranerel.Device.Service
{
public enum PasswordModeEnum
{
	Logon=0,
	Logoff=1,
	ChangePw=2,
	Lock=3,
	Free=4,
	State=5,

	/// <summary>
	/// The long names are aliases with the same values as the short ones, so either name compares
	/// equal and sends the same number.
	/// </summary>
	Login=Logon,
	ChangePassword=ChangePw,
	ActivatePasswordProtection=Lock,
	DeactivatePasswordProtection=Free,
	// the dialogs send it to read the password state before they show the buttons
	UserLeftResetRight=State
}
}
