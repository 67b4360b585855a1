namespace MelriNo.Dranerel.Device.Service
{
public enum PasswordModeEnum
{
	Logon=0,
	Logoff=1,
	ChangePw=2,
	Lock=3,
	Free=4,
	State=5
}
}
