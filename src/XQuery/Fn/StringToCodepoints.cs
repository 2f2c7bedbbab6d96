/*
 * Implements string-to-codepoints lazily. Exec returns the empty sequence for an empty argument,
 * and otherwise returns a Sequence over the string. Each Next reads the next UTF-16 character. A
 * surrogate is combined with the character after it through XMLUtil.supplementalChar, and the
 * resulting code is exposed by ValueAsInteger and getValue.
 */
using System.Qizx.Util.Basic;
using System.Qizx.XQuery.Dt;

namespace System.Qizx.XQuery.Fn
{
	/// <summary>
	/// Function for string-to-codepoints
	/// </summary>
	public class StringToCodepoints : Function
	{
		internal static Prototype[] protos =
		{
			Prototype.fn ("string-to-codepoints", XQType.INTEGER.star, typeof (Exec))
				.arg ("srcval", XQType.STRING)
		};
		public override Prototype[] Protos {
			get { return protos; }
		}
		public class Exec : Call
		{
			public override XQValue eval (Focus focus, EvalContext context)
			{
				context.at (this);
				
				string source = args[0].evalAsOptString (focus, context);
				// Only an empty-sequence argument takes this path. An empty string gives a
				// Sequence whose first Next returns false.
				if (source == null)
					return XQValues.Empty;

				return new Sequence (source);
			}
		}
		
		internal class Sequence : IntegerValue
		{
			internal string source;
			internal int currentCode;
			
			public override long ValueAsInteger {
                get {
                    return currentCode;
                }
            }

            /// <summary>
            /// position counts the characters consumed. After each Next it is the index of the next
            /// unread character.
            /// </summary>
            internal int position = 0;

            internal Sequence (string source)
            {
                this.source = source;
            }

            public override bool Next ()
			{
				position++;
				if (position - 1 >= source .Length)
					return false;
				char c = source [position - 1];
				if (! XMLUtil .isSurrogateChar(c))
					currentCode = c;
				else {
					// A surrogate in the last position has no following character, so iteration
					// stops there and that character is not returned.
					if (position >= source .Length)
						return false;
					char c2 = source [position];
					position++;
					currentCode = XMLUtil.supplementalChar(c, c2);
				}
				return true;
			}

			public override long getValue ()
			{
				return currentCode;
			}

			public override XQValue BornAgain ()
			{
				// BornAgain starts again from the first character of the same string.
				return new Sequence (source);
			}
		}
	}
}
