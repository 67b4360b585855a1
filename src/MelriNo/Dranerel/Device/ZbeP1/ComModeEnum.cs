/*
 * Communication modes None, IoLink and Dranerel, numbered 0 to 2.
 */
namespace MelriNo.Dranerel.Device.ZbeP1
{
public enum ComModeEnum
{
	None=0,
	IoLink=1,
	Dranerel=2
}
}
