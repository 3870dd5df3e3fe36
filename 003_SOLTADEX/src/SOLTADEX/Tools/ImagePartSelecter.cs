/*
 * Makes the paint engine's image part selector available under Tools without changing it.
 */
namespace SOLTADEX.Tools
{
    public class ImagePartSelecter : SOLTADEX.Engine.Paint.Application.ImagePartSelecter
    {
        public ImagePartSelecter()
        {
        }
    }
}
