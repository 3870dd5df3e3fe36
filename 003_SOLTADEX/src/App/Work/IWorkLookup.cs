/*
 * Finds a Work object by its string identifier.
 */
namespace App.Work;

using SOLTADEX.Paint;

internal interface IWorkLookup
{
    Work FindWork(string workId);
}
