/*
 * Device modes with explicit values 0 to 5, Ready through BootLoader.
 */
namespace MelriNo.Dranerel.Device
{
public enum DeviceModeEnum
{
	Ready=0,
	StandBy=1,
	Disturbed=2,
	Faulty=3,
	Broken=4,
	BootLoader=5
}
}
