/*
 * Declares a platform service that returns an identifier for the device.
 */
namespace CyroTix
{
	public interface IDevice
	{
		string GetIdentifier ();
	}
}
