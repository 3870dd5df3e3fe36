/*
 * A cloneable message envelope that also exposes a read-only IStringEncoder.
 */
using System;
using System.Text;

namespace App.Encoding
{
    using L7fUxZze5VE9PZSHJZ;
    using App.Messages;

    internal interface IEncodedMessage: ICloneable, IMessageEnvelope
    {
        IStringEncoder StringEncoder { get; }
    }
}
