/*
 * Turns a file transfer disruption type into a localized description by loading a resource string
 * for each known type. For ActiveCancel, DestCancel and RejectAccepting the text also depends on
 * whether the caller is the sender or the receiver. Any type outside the chain falls back to its
 * enum name.
 */
using SOLTADEX.Communication.Plus.FileTransceiver;
using App.Localization;

class DisruptionMessageFormatter
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string DescribeDisruption(FileTransDisrupttedType disrupttedType, bool isSender)
    {
        // Every branch below assigns this, so the null starting value is never what gets returned
        // on its own.
        string fileTransCause = null;
        if (disrupttedType == FileTransDisrupttedType.ActiveCancel)
        {
            fileTransCause = (isSender) ? ResourceStringLoader.LoadResourceString(39348) : ResourceStringLoader.LoadResourceString(39332);
        }
        else if (disrupttedType == FileTransDisrupttedType.DestCancel)
        {
            fileTransCause = (isSender) ? ResourceStringLoader.LoadResourceString(39382) : ResourceStringLoader.LoadResourceString(39364);
        }
        else if (disrupttedType == FileTransDisrupttedType.DestInnerError)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39464);
        }
        else if (disrupttedType == FileTransDisrupttedType.DestOffline)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39400);
        }
        else if (disrupttedType == FileTransDisrupttedType.InnerError)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39448);
        }
        else if (disrupttedType == FileTransDisrupttedType.NetworkSpeedSlow)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39502);
        }
        else if (disrupttedType == FileTransDisrupttedType.RejectAccepting)
        {
            fileTransCause = (isSender) ? ResourceStringLoader.LoadResourceString(39436) : ResourceStringLoader.LoadResourceString(39424);
        }
        else if (disrupttedType == FileTransDisrupttedType.ReliableP2PChannelClosed)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39484);
        }
        else if (disrupttedType == FileTransDisrupttedType.SelfOffline)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39412);
        }
        else if (disrupttedType == FileTransDisrupttedType.SendThreadNotStarted)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39514);
        }
        else if (disrupttedType == FileTransDisrupttedType.Timeout4FirstPackage)
        {
            fileTransCause = ResourceStringLoader.LoadResourceString(39534);
        }
        else
        {
            // Values not listed above give their enum identifier through ToString. A number cast
            // to the enum that matches no member gives its numeric text instead, so every input
            // still yields some text.
            fileTransCause = disrupttedType.ToString();
        }

        return fileTransCause;
    }
}
