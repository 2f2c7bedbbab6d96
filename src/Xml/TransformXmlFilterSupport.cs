/*
 * Runs a chain of XSLT stylesheets over one input. Parse follows parent links recursively, so the
 * filter nearest the plain parent transforms first and each outer filter transforms the previous
 * result. Each result is held in a memory stream that is rewound for reading. The parse overloads
 * hand the final result to the base class, which loads it and passes it to ContentHandler.
 */
using System;
using System.IO;

using System.Qizx.Util;

namespace System.Qizx.Xml
{

	public class TransformXmlFilterSupport:XmlSaxXMLFilter
	{		
		private TransformerSupport transformer;
		private XmlSAXDocumentManager parent;
        private BasicSource xslSource;

		public TransformXmlFilterSupport(BasicSource source)
		{
			xslSource = source;
			transformer = new TransformerSupport ();
			transformer.Load(source);
		}
		
		public virtual XmlSource Parse(XmlSource source, TransformXmlFilterSupport filter)
		{
			
			if (filter.getParent() is TransformXmlFilterSupport)
			{
                MemoryStream output = new MemoryStream ();
				GenericResult result = new GenericResult(output);
				SaxSource src = new SaxSource(Parse(source, (TransformXmlFilterSupport) filter.getParent()));
				filter.transformer.DoTransform(src, result);
				// Rewound so the returned source's stream is read from its start.
				output.Position = 0;
				return new XmlSource(output);
			}
			else
			{
				// The plain parent parses the untransformed input first; the transform below then
				// reads the same source again, which works for streams because XmlSource rewinds
				// seekable ones.
				filter.getParent().parse(source);
				MemoryStream output = new MemoryStream ();

				GenericResult result = new GenericResult(output);
				SaxSource src = new SaxSource(source);
				filter.transformer.DoTransform(src, result);
				
                output.Position = 0;
				return  new XmlSource(output);
			}
		}
		
		public override void  parse(System.String filepath)
		{
			XmlSource transformed = Parse(new XmlSource(filepath), this);
			base.parse(transformed);
		}
		public override void  parse(XmlSource source)
		{
			XmlSource transformed = Parse(source, this);
			base.parse(transformed);
		}
		public override void  setParent(XmlSAXDocumentManager parent)
		{
			this.parent = parent;
		}
		public override XmlSAXDocumentManager getParent()
		{
			return parent;
		}
	}
}
