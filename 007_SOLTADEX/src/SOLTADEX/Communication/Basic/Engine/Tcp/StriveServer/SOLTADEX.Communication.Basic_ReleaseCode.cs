/*
 * Holds the end tokens that mark where a text message stops, and converts each given string to its
 * UTF-8 bytes in order.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Communication.Basic.Engine.Tcp.StriveServer
{
    public class DefaultTextContractHelper : ITextContractHelper
    {
	    public List<byte[]> EndTokens { [MethodImpl(MethodImplOptions.NoInlining)] get => this.endTokens; }

	    private List<byte[]> endTokens;

	    /// <summary>
	    /// Each end token is taken as its UTF-8 bytes.
	    /// </summary>
	    public DefaultTextContractHelper(string[] endTokens)
	    {
		    this.endTokens = new List<byte[]>();
		    // Duplicates are kept, and a null array or null element throws.
		    foreach (string token in endTokens)
		    {
			    this.endTokens.Add(System.Text.Encoding.UTF8.GetBytes(token));
		    }
	    }
    }
}
