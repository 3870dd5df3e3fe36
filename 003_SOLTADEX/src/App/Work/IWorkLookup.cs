namespace App.Work;

using PaintFramework.Application;

internal interface IWorkLookup
{
    /// <summary>
    /// Looks up shared drawing work by its id string.
    /// </summary>
    Work FindWork(string workId);
}
