/*
 * A plain Exception subclass with a parameterless constructor and a message constructor.
 */
using System;

namespace ProtocolErrors
{
  internal class ProtocolException : Exception
  {
    public ProtocolException()
    {
    }

    public ProtocolException(string msg)
      : base(msg)
    {
    }
  }
}
