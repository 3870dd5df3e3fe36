/*
 * Encodes message headers and contract bodies as XML text for the socket channel and decodes them
 * back. Send2 builds a header and serializes it with the body through BuildXml, then wraps both in
 * a RelayMessage. ParseMessage reads the header attributes back from such text. ParseResponse
 * rebuilds a response object from the body element. Converting text to and from bytes is handed to
 * the shared TextCodec instance.
 */
using System;
using System.Xml;
using App.Localization;
using Channels;
using ESBasic.Helpers;
using MessageContracts;
using MessageHeaders;
using MessageParsing;
using MessageRouterContracts;
using MessageRouting;
using Messaging3;
using MessagingCore;
using RelayMessages;
using TextCoding;
using TextEncoding;

namespace XmlMessaging
{
    internal class XmlMessageCodec : MessageRouterBase, IMessageParser, IMessageRouter, ITextEncoder
    {
        public override ChannelHandle Channel
        {
            get { return ChannelHandle.Socket; }
        }

        public override Message Send2<TContract>(string userID, int messageType, TContract contract, string destUserID, int messageID)
        {
            // The same header object supplies both the relay message header and the attributes
            // written into the XML content.
            StandardMessageHeader message = new StandardMessageHeader(userID, messageType, destUserID, messageID);
            return new RelayMessage(message, BuildXml(message, contract), null);
        }

        private string BuildXml(MessageHeader header, object body)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Starts from a fixed document loaded from resources; the header and body elements are
            // appended under its first child node.
            xmlDoc.LoadXml(ResourceStringLoader.LoadResourceString(32970));
            XmlNode xmlDocNode = xmlDoc.ChildNodes[0];
            XmlNode requestNode = xmlDoc.CreateElement(ResourceStringLoader.LoadResourceString(6770));
            // Header fields are stored as attributes of the request element, with numbers written
            // as decimal text so ParseMessage can read them back with int.Parse.
            XmlHelper.SetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33012), header.UserID, XmlPropertyPosition.attribute);
            XmlHelper.SetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33028), header.MessageType.ToString(), XmlPropertyPosition.attribute);
            XmlHelper.SetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33054), header.MessageID.ToString(), XmlPropertyPosition.attribute);
            XmlHelper.SetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33076), header.DestUserID, XmlPropertyPosition.attribute);
            xmlDocNode.AppendChild(requestNode);
            // With a null body no body element is written, so ParseResponse on that text returns
            // the default value.
            bool isObjectNotNull = body != null;
            if (isObjectNotNull)
            {
                XmlNode cmdNode = xmlDoc.CreateElement(ResourceStringLoader.LoadResourceString(33100));
                XmlHelper.FillObjectNode(cmdNode, body);
                xmlDocNode.AppendChild(cmdNode);
            }
            // Returns the markup of that first node, which now holds the header and body elements.
            return xmlDocNode.OuterXml;
        }

        public override TResponse ParseResponse<TResponse>(Message message)
        {
            // The message must be a RelayMessage; any other Message type makes this cast throw.
            string xml = ((RelayMessage)message).Content;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);
            XmlNode xmlDocNode = xmlDoc.ChildNodes[0];
            XmlNode cmdNode = XmlHelper.GetChildNode(xmlDocNode, ResourceStringLoader.LoadResourceString(33100));
            if (cmdNode == null)
            {
                // A missing body element yields null for reference types and zero values for value
                // types.
                return default(TResponse);
            }

            // TResponse needs a public parameterless constructor, otherwise Activator throws; its
            // fields are then filled from the body element.
            TResponse t = (TResponse)Activator.CreateInstance(typeof(TResponse));
            XmlHelper.ConfigObject(cmdNode, t);

            return t;
        }

        private byte[] data;

        public byte[] Data
        {
            get { return data; }
        }

        public virtual IMessageHeader ParseMessage(string message)
        {
            // Any exception, such as malformed XML or a non-numeric type or ID, makes the method
            // return null instead of throwing, so callers must check for null.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(message);
                XmlNode xmlDocNode = xmlDoc.ChildNodes[0];
                XmlNode requestNode = XmlHelper.GetChildNode(xmlDocNode, ResourceStringLoader.LoadResourceString(6770));
                StandardMessageHeader r = new StandardMessageHeader();
                r.UserID = XmlHelper.GetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33012));
                r.DestUserID = XmlHelper.GetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33076));
                r.MessageType = int.Parse(XmlHelper.GetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33028)));
                r.MessageID = int.Parse(XmlHelper.GetPropertyValue(requestNode, ResourceStringLoader.LoadResourceString(33054)));
                return r;
            }
            catch
            {
                return null;
            }
        }

        public bool CanHandle(string content)
        {
            // Claims every content, whatever its form.
            return true;
        }

        public string DecodeString(byte[] buffer, int offset, int count)
        {
            // Decoding and encoding both use the same shared TextCodec instance, so text
            // round-trips with one encoding.
            return TextCodec.GetInstance().DecodeString(buffer, offset, count);
        }

        public byte[] EncodeString(string text)
        {
            return TextCodec.GetInstance().EncodeString(text);
        }
    }
}
