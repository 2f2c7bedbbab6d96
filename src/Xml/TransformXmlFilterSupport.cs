using System;
using System.IO;

using System.Qizx.Util;

namespace System.Qizx.Xml
{

	public class TransformXmlFilterSupport:XmlSaxXMLFilter
	{		
		private TransformerSupport transformer;
		private XmlSAXDocumentManager parent;
        private BasicSource XslSource;

		public TransformXmlFilterSupport(BasicSource source)
		{
			XslSource = source;
			transformer = new TransformerSupport ();
			transformer.Load(source);
		}
		
		public virtual XmlSource Parse(XmlSource Source, TransformXmlFilterSupport Filter)
		{
			
			if (Filter.getParent() is TransformXmlFilterSupport)
			{
                MemoryStream writer = new MemoryStream ();
				GenericResult _Res = new GenericResult(writer);
				SaxSource src = new SaxSource(Parse(Source, (TransformXmlFilterSupport) Filter.getParent()));
				Filter.transformer.DoTransform(src, _Res);
				writer.Position = 0;
				return new XmlSource(writer);
			}
			else
			{
				Filter.getParent().parse(Source);
				MemoryStream writer = new MemoryStream ();

				GenericResult _Res = new GenericResult(writer);
				SaxSource src = new SaxSource(Source);
				Filter.transformer.DoTransform(src, _Res);
				
                writer.Position = 0;
				return  new XmlSource(writer);
			}
		}
		
		public override void  parse(System.String filepath)
		{
			XmlSource _musafir = Parse(new XmlSource(filepath), this);
			base.parse(_musafir);
		}
		public override void  parse(XmlSource source)
		{
			XmlSource _musafir = Parse(source, this);
			base.parse(_musafir);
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
