namespace System.Qizx.XQuery.Op
{
	
	/// <summary> Base class for value or general comparisons.
	/// In case of general comparison, compat values are expected here.
	/// </summary>
	public abstract class Comparison : Expression
	{
		public const int LT = - 1;
		public const int GT = 1;
		public const int EQ = 0;
		// returned by XQItem.CompareTo if a error occurs during comparisons:
		public const int ERROR = 2;
		public const int FAIL = 3; // general comparison, for error
		
		public Expression[] operands;
		
		protected internal abstract Test getTest();
		
		public Comparison(Expression expr1, Expression expr2)
		{
			this.operands = new Expression[]{expr1, expr2};
		}


		public override Expression Child(int rank)
		{
			return rank < 2?operands[rank]:null;
		}

		// default
		public virtual bool evalAsEffectiveBoolean(Focus focus, EvalContext context)
		{
			return evalAsBoolean(focus, context);
		}

		/// <summary>No error managed. comparison value is -1, 0 or 1, for lt, eq, gt. </summary>
		public static int of(int v1, int v2)
		{
			return v1 < v2?LT:v1 > v2?GT:EQ;
		}
		
		/// <summary>No error managed. comparison value is -1, 0 or 1, for lt, eq, gt. </summary>
		public static int of(long v1, long v2)
		{
			return v1 < v2?LT:v1 > v2?GT:EQ;
		}

		/// <returns>comparison value is -1, 0 or 1, for lt, eq, gt.
		///
		/// </returns>
		/// <throws>Error in some instances (depending on context). </throws>
		public static int of(double v1, double v2)
		{
			return v1 < v2?LT:v1 > v2?GT:EQ;
		}

		public static int of(double d1, double d2, bool emptyGreatest)
		{
			if (double.IsNaN(d1))
				return emptyGreatest?GT:LT;
			else if (double.IsNaN(d2))
				return emptyGreatest?LT:GT;
			else
				return of(d1, d2);
		}

		public abstract class Exec : Qizx.XQuery.Fn.Function.BoolCall
		{
			public Test test;

			public virtual bool Eq
			{
				get
				{
					return test == ValueEqOp.TEST;
				}
			}
		}

		public interface Test
		{
			string Name
			{
				get; // as String
			}
			
			bool make(int diff);
			
			Test reverse();
		}
	}
	
	/// <summary> Base class for value comparisons. Comparisons are character order comparisons.
	/// Atomic types must be comparable, ie:
	/// <ul><li>one of them is String or Untyped, the other is String or Untyped
	/// <li>they are both numerics
	/// <li>they are both strings
	/// </ul>
	/// </summary>
	public abstract class ValueComparison : Comparison
	{
		
		public ValueComparison(Expression expr1, Expression expr2):base(expr1, expr2)
		{
		}
		
		public override Expression StaticCheck(ModuleContext context, int flags)
		{
			operands[0] = context.staticCheck(operands[0], 0);
			operands[1] = context.staticCheck(operands[1], 0);
			
			// find type according to two operand static types
			XQItemType type1 = operands[0].getType().itemType();
			XQItemType type2 = operands[1].getType().itemType();
			
			Exec exec = null;
            switch (Expression.combinedTypes(type1, type2))
            {
                case 17:
                    exec = new ExecInt();
					break;
                case 20:
                case 65:
                case 68:
					exec = new ExecDouble();
					break;
				default: 
					exec = new ExecAny();
					break;
			}
			
			exec.test = getTest();
			return transfer(exec, operands);
		}

		public class ExecInt : Exec
		{
			public override void Dump(ExprDisplay d)
			{
				d.header(this);
				d.property("test", test.Name);
				d.child("left", args[0]);
				d.child("right", args[1]);
			}

			public override bool evalAsBoolean(Focus focus, EvalContext context)
			{
				long i1 = args[0].evalAsOptInteger(focus, context);
				long i2 = args[1].evalAsOptInteger(focus, context);
				context.at(this);
				return test.make(Comparison.of(i1, i2));
			}
		}

		public class ExecDouble : Exec
		{

			public override void Dump(ExprDisplay d)
			{
				d.header(this);
				d.property("test", test.Name);
				d.child("left", args[0]);
				d.child("right", args[1]);
			}

			public override bool evalAsBoolean(Focus focus, EvalContext context)
			{
				double d1 = args[0].evalAsOptDouble(focus, context);
				double d2 = args[1].evalAsOptDouble(focus, context);
				context.at(this);
				// special case of NaN: no decimal representation
				if (double.IsNaN(d1) || double.IsNaN(d2))
					return test == ValueNeOp.TEST;
				return test.make(BaseValue.compare(d1, d2));
			}
		}

		/// <summary> most general case</summary>
		public class ExecAny : Exec
		{
			public override void Dump(ExprDisplay d)
			{
				d.header(this);
				d.property("test", test.Name);
				d.child("left", args[0]);
				d.child("right", args[1]);
			}

			public override bool evalAsBoolean(Focus focus, EvalContext context)
			{
				XQItem op1 = args[0].evalAsOptItem(focus, context);
				XQItem op2 = args[1].evalAsOptItem(focus, context);
				if (op1 == null || op2 == null)
					throw Impl.EmptyException.instance();
				context.at(this);
				int mode = XQItemCompareType.COMPAR_VALUE;
				if (test != ValueEqOp.TEST && test != ValueNeOp.TEST)
					mode += XQItemCompareType.COMPAR_ORDER;
				int diff = op1.CompareTo(op2, context, mode);
				if (System.Math.Abs(diff) == ERROR)
				{
					context.error(ERRC_BADTYPE, this, "values are not comparable (" + 
						op1.ValueType + " and " + op2.ValueType + ")");
				}
				return test.make(diff);
			}
		}
	}
	public class ValueLeOp:ValueComparison
	{
		public ValueLeOp(Expression expr1, Expression expr2):base(expr1, expr2)
		{
		}

		protected internal override Test getTest()
		{
			return TEST;
		}

		public static readonly Test TEST = new LeTest();

		public class LeTest:Test
		{
			public virtual System.String Name
			{
				get
				{
					return "<=";
				}
			}
			public virtual bool make(int diff)
			{
				return diff == EQ || diff == LT;
			}
			public virtual Test reverse()
			{
				return ValueGeOp.TEST;
			}
		}
	}
	
	public class ValueEqOp:ValueComparison
	{
		public ValueEqOp(Expression expr1, Expression expr2):base(expr1, expr2)
		{
		}

		protected internal override Test getTest()
		{
			return TEST;
		}

		public static readonly Test TEST = new EqTest();

		public class EqTest:Test
		{
			public virtual System.String Name
			{
				get
				{
					return "=";
				}
			}
			public virtual bool make(int diff)
			{
				return diff == EQ;
			}
			public virtual Test reverse()
			{
				return this;
			}
		}
	}
	
	/// <summary> Base class for number operations.</summary>
	public abstract class NumericOp:Expression
	{
		public Expression[] operands;

		public NumericOp(Expression expr1, Expression expr2)
		{
			this.operands = new Expression[]{expr1, expr2};
		}
		
		public override Expression Child(int rank)
		{
			return rank < 2?operands[rank]:null;
		}
		/// <summary> Arg order matters, they're bit-shifted.</summary>
		protected internal virtual int combinedArgTypes(ModuleContext context)
		{
			operands[0] = context.staticCheck(operands[0], 0);
			operands[1] = context.staticCheck(operands[1], 0);
			XQItemType type1 = operands[0].getType().itemType();
			XQItemType type2 = operands[1].getType().itemType();
			return Expression.combinedTypes(type1, type2);
		}
		
		protected internal static int combinedArgTypes(XQItem op1, XQItem op2)
		{
			XQItemType type1 = op1.ItemType;
			XQItemType type2 = op2.ItemType;
			return Expression.combinedTypes(type1, type2);
		}
	}
}
