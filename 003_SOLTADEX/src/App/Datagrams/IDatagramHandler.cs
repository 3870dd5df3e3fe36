/*
 * Sends a byte array to a network endpoint and reports the outcome as a SendResult.
 */
namespace App.Datagrams;

using System.Net;
using App.Transport;

internal interface IDatagramHandler
{
    SendResult SendTo(IPEndPoint endPoint, byte[] data);
}
