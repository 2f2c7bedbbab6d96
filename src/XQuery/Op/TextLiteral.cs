/*
 * Text-node literal: besides displaying its value, it writes the string as text to an event
 * output, routing data-model failures to dmError.
 */
using System;

using System.Qizx.XQuery.Dt;
using System.Qizx.Api;
using System.Qizx.XQuery;

namespace System.Qizx.XQuery.Op
{
	/// <summary> String literal values.</summary>
	public class TextLiteral:StringLiteral
	{
		
		public override void  Dump(ExprDisplay d)
		{
			d.header (this);
			d.property ("value", value);
		}
		public TextLiteral(System.String value):base(value)
		{
		}
		public override void  EvalAsEvents(Xdm.XMLPushStreamBase output, Focus focus, EvalContext context)
		{
			context.at(this);
			try
			{
				output.putText(value);
			}
			catch (DataModelException e)
			{
				dmError(context, e);
			}
		}
	}
}
