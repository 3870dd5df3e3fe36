// A plain stand-in for the cross-platform UI framework CPF, which can't be had: only what this tree calls, with the least behaviour that lets it run.
using System;
using System.IO;
using CPF.Drawing;

namespace CPF.Styling
{
    /// <summary>Loads resources by address. Only plain file paths load here; "res://" resources are not embedded, so they give null.</summary>
    public static class ResourceManager
    {
        /// <summary>Calls back, at once, with the image or null.</summary>
        public static void GetImage(string address, Action<Image> callback)
        {
            Image image = null;
            if (address != null && !address.StartsWith("res://") && File.Exists(address))
            {
                image = Image.FromFile(address);
            }
            callback(image);
        }
    }
}
