using System;
using System.Collections.Generic;
using System.IO;
using System.Qizx.Api;
using System.Qizx.Xdm;
using System.Qizx.Xml;
using System.Qizx.XQuery;
using System.Qizx.XQuery.Dt;
using System.Qizx.XQuery.Fn;
using System.Qizx.XQuery.Op;
using System.Text;

// A constant expression: how a caller without a parser hands a value (and its static type) in.
class Const : Expression
{
    private readonly XQValue value;
    public Const(XQValue value, XQType type) { this.value = value; this.type = type; }
    public override XQValue eval(Focus focus, EvalContext context) { return value.BornAgain(); }
}

static class Program
{
    static XQValue Run(Expression e, XQItem contextItem)
    {
        return new ModuleContext().staticCheck(e, 0).eval(new Focus(contextItem), new EvalContext(0));
    }

    static List<XQItem> Items(XQValue v)
    {
        var items = new List<XQItem>();
        while (v.Next()) items.Add(v.Item);
        return items;
    }

    static string Show(XQValue v)
    {
        return string.Join(", ", Items(v).ConvertAll(i => i.ValueAsString));
    }

    static void Main()
    {
        string xml = "<prices><price>12.50</price><price>7</price><price>30.25</price></prices>";
        var doc = (XQItem) new ItemFactoryImpl().CreateItem(new XmlSource(new MemoryStream(Encoding.UTF8.GetBytes(xml))));

        // document element: child::element() of the document node
        XQItem root = Items(Run(new ChildStep(new BaseNodeFilter(XdmNodeType.Element, null, null)), doc))[0];
        Console.WriteLine("document element: " + root.GetBasicNode().NodeName.Name);

        // child::price of the document element
        var priceStep = new ChildStep(new BaseNodeFilter(XdmNodeType.Element, null, "price"));
        List<XQItem> prices = Items(Run(priceStep, root));
        Console.WriteLine("child::price     = " + string.Join(", ", prices.ConvertAll(i => i.ValueAsString)));

        // fn:string-length(price[1])
        var first = new Const(new SingleNode(prices[0].GetBasicNode()), XQType.ELEMENT);
        Expression len = new StringLength().newCall(new Expression[] { first });
        Console.WriteLine("string-length(price[1]) = " + Show(Run(len, root)));

        // price[1] cast to xs:double (the caller atomizes: MulOp takes atomic operands), times an integer constant
        var price1 = new Const((XQValue) XQType.DOUBLE.cast(prices[0]), XQType.DOUBLE);
        Expression mul = new MulOp(price1, new Const(new SingleInteger(4), XQType.INTEGER));
        Console.WriteLine("price[1] * 4     = " + Show(Run(mul, root)));

        // price[1] * 4 ge 40.0
        Expression ge = new ValueGeOp(mul, new DoubleLiteral(40.0));
        Console.WriteLine("price[1] * 4 ge 40.0 = " + Show(Run(ge, root)));

        // fn:max over the child values, each cast to xs:double (the Atomizer reads untyped nodes as xs:string)
        var seq = new ArraySequence(prices.Count, null);
        foreach (XQItem p in prices) seq.addItem(XQType.DOUBLE.cast(p));
        Expression max = new Max().newCall(new Expression[] { new Const(seq, XQType.DOUBLE.star) });
        Console.WriteLine("max(child::price) = " + Show(Run(max, root)));
    }
}
