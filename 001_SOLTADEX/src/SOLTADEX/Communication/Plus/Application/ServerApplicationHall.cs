/*
 * Callback delegates: one carries an exception, response bytes and a caller tag, the other a
 * success flag and a tag.
 */
using System;
using ESBasic;

namespace SOLTADEX.Communication.Plus.Application
{
    public delegate void CallbackHandler(Exception ee, byte[] response, object tag);
    
    public delegate void ResultHandler(Boolean succeed, object tag);
}
