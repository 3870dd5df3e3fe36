/*
 * Encodes messages as XML text: a root MSG element holds a Channel element, whose attributes carry
 * the sender, message type, message ID and destination, and an optional Contents element holds the
 * serialized body. Encode wraps this XML in a RelayMessage. Decode reads a RelayMessage payload
 * back and fills a new TContent from Contents, and ParseHeader reads only the Channel attributes.
 * Text and bytes convert through the default encoding provider.
 */
using System;
using System.Text;
using System.Xml;
using ESBasic.Helpers;

class XmlMessageCodec : Decoder, IMessageHandler, IMessageTypeProvider, ISessionState
{
    private byte[] payloadBytes;

    public override MessageKind GetMessageKind()
    {
        return MessageKind.Xml;
    }
    public override ChannelRequests.Message Encode<TContent>(string userID, int messageType, TContent content, string destUserID, int messageID)
    {
        MessageHeader header = new MessageHeader(userID, messageType, destUserID, messageID);
        RelayMessages.RelayMessage request = new RelayMessages.RelayMessage(header, BuildMessageXml(header, content), null);

        return request;
    }
    private string BuildMessageXml(ContractContext context, object content)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<MSG/>");
        XmlNode root = doc.ChildNodes[0];
        XmlNode channelNode = doc.CreateElement("Channel");
        XmlHelper.SetPropertyValue(channelNode, "UserID", context.UserID, XmlPropertyPosition.Attribute);
        // Type and ID are written as decimal text so ParseHeader can read them back with
        // int.Parse.
        XmlHelper.SetPropertyValue(channelNode, "MessageType", string.Format("{0}", context.MessageType), XmlPropertyPosition.Attribute);
        XmlHelper.SetPropertyValue(channelNode, "MessageID", string.Format("{0}", context.MessageID), XmlPropertyPosition.Attribute);
        XmlHelper.SetPropertyValue(channelNode, "DestUserID", context.DestUserID, XmlPropertyPosition.Attribute);
        root.AppendChild(channelNode);
        // With null content no Contents element is written, and Decode then returns
        // default(TContent) for that message.
        if (content != null)
        {
            XmlNode contextNode = doc.CreateElement("Contents");
            XmlHelper.FillObjectNode(contextNode, content);
            root.AppendChild(contextNode);
        }
        return root.OuterXml;
    }
    public override TContent Decode<TContent>(ChannelRequests.Message request)
    {
        string requestXml = ((RelayMessages.RelayMessage)request).Payload();
        XmlDocument doc = new XmlDocument();
        // A null resolver keeps LoadXml from fetching external DTDs or entities referenced by the
        // payload.
        doc.XmlResolver = null;
        doc.LoadXml(requestXml);
        XmlNode root = doc.ChildNodes[0];
        XmlNode contextNode = XmlHelper.GetChildNode(root, "Contents");
        if (contextNode == null)
        {
            // default(TContent) is null for reference types and the zero value for value types.
            return default(TContent);
        }

        // TContent needs a public parameterless constructor, or Activator.CreateInstance throws.
        TContent instanceObj = (TContent)Activator.CreateInstance(typeof(TContent));
        XmlHelper.ConfigObject(contextNode, instanceObj);

        return instanceObj;
    }

    public byte[] GetPayloadBytes()
    {
        return payloadBytes;
    }
    public virtual ParsedMessage ParseHeader(string xml)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNode root = doc.ChildNodes[0];
            XmlNode channelNode = XmlHelper.GetChildNode(root, "Channel");
            MessageHeader channelObj = new MessageHeader();
            channelObj.UserID = XmlHelper.GetPropertyValue(channelNode, "UserID");
            channelObj.DestUserID = XmlHelper.GetPropertyValue(channelNode, "DestUserID");
            // int.Parse throws on a missing or non-numeric attribute; the catch below turns that,
            // and any malformed XML, into a null result.
            channelObj.MessageType = int.Parse(XmlHelper.GetPropertyValue(channelNode, "MessageType"));
            channelObj.MessageID = int.Parse(XmlHelper.GetPropertyValue(channelNode, "MessageID"));
            return channelObj;
        }
        catch
        {
            return null;
        }
    }
    public bool IsValid(string xml)
    {
        // Returns true for every string without inspecting it.
        return true;
    }
    public string DecodeText(byte[] buffer, int offset, int count)
    {
        // Decodes only the count bytes that start at offset in the buffer.
        return EncodingProvider.GetDefault().DecodeText(buffer, offset, count);
    }
    public byte[] GetBytes(string text)
    {
        return EncodingProvider.GetDefault().GetBytes(text);
    }
}
