/*
 * Declares a platform service that dials a number and returns a bool.
 */
namespace CyroTix
{
    public interface IDialer
    {
        bool Dial(string number);
    }
}
