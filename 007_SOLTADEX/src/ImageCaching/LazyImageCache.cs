/*
 * Serves images by index from a list of file paths, in one of two modes. With isFromCache false,
 * the constructor loads every file up front into a dictionary keyed by list position, and
 * DisposeImages frees them later. With it true, nothing is kept and GetImage reads the file again
 * on each call.
 */
namespace ImageCaching;

using CPF.Drawing;
using ESBasic.ObjectManagement.Managers;
using System.Collections.Generic;

internal class LazyImageCache
{
    private bool isFromCache;
    private List<string> imagePaths;
    /// <summary>
    /// 保存Image对象，key为图片的序号。
    /// </summary>
    private SafeDictionary<int, Image> images;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public LazyImageCache(List<string> listPath, bool isFromCache)
    {
        this.isFromCache = true;
        this.imagePaths = new List<string>();
        this.images = new SafeDictionary<int, Image>();
        this.imagePaths = listPath;
        this.isFromCache = isFromCache;

        if (!this.isFromCache)
        {
            // Each file is loaded and cloned, then the loaded original is disposed, so only the
            // clone is stored. Keys run 0..n-1 in list order; three paths give keys 0, 1 and 2.
            for (int i = 0; i < this.imagePaths.Count; i++)
            {
                Image img = Image.FromFile(this.imagePaths[i]);
                Image clone = (Image)img.Clone();
                this.images.Add(i, clone);
                img.Dispose();
            }
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Image GetImage(int a)
    {
        if (this.isFromCache)
        {
            // In this mode every call returns a new Image read from disk, and an index at or past
            // the end returns null.
            if (a >= this.imagePaths.Count)
            {
                return null;
            }
            else
            {
                return Image.FromFile(this.imagePaths[a]);
            }
        }
        else
        {
            return this.images.Get(a);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void DisposeImages()
    {
        if (this.isFromCache)
        {
            // Nothing was stored in this mode, so there is nothing to free.
            return;
        }

        // Looping from 0 to Count-1 matches the contiguous keys the constructor added.
        for (int i = 0; i < this.images.Count; i++)
        {
            Image image = this.images.Get(i);
            image.Dispose();
        }

        this.images.Clear();
    }
}
