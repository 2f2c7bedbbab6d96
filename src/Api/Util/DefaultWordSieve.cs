/*
 * Word sieve whose tokenizing comes wholly from DefaultTextTokenizer; copy returns a new instance
 * of the runtime type, not a clone.
 */
using System;

using System.Qizx.Api.FullText;
using System.Qizx.Util.Basic;
using System.Qizx.Api.Util.Indexing;
using System.Qizx.Api.Util.FullText;

namespace System.Qizx.Api.Util
{
	[Serializable]
	public class DefaultWordSieve:DefaultTextTokenizer, WordSieve
	{
		
		public DefaultWordSieve()
		{
		}
		
		public virtual WordSieve copy()
		{
			return (WordSieve) Activator.CreateInstance(GetType());
		}
	}
}
