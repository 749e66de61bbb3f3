/*
 * Declares a platform service that asynchronously supplies an image as a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace CyroTix
{
    public interface IPicturePicker
    {
        Task<Stream> GetImageStreamAsync();
    }
}
