/*
 * Checks lower-case on a mixed-case string and on an empty sequence, which yields one empty string
 * rather than no item.
 */
using System.Qizx.XQuery.Fn;
using Xunit;

namespace SystemQizx.Tests
{
    public class LowerCaseTests
    {
        [Fact]
        public void LowerCaseThroughItsPrototype()
        {
            Assert.Equal(new[] { "abc" }, Eval.Strings(Eval.Call(new LowerCase(), Lit.Str("AbC"))));
            Assert.Equal(new[] { "" }, Eval.Strings(Eval.Call(new LowerCase(), Lit.Seq(System.Qizx.XQuery.XQType.STRING.opt))));
        }
    }
}
