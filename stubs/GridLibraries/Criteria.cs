// Stands in for the core filtering library: criteria tree, text, parsing, per-column split and evaluation (parsing and evaluating are done by NCalc).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NCalc;
using NCalc.Visitors;

namespace DevExpress.XamarinForms.Core.Filtering {
	/// <summary>
	/// A criterion wraps an NCalc expression tree. ToString writes text that CriteriaParser reads
	/// back to an equal criterion; two criteria are equal when their texts are.
	/// </summary>
	public abstract class CriteriaOperator {
		internal CriteriaOperator(LogicalExpression expression) {
			Expression = expression;
		}
		internal LogicalExpression Expression { get; }

		/// <summary>
		/// Null operands are skipped; no operands left means no filter (null).
		/// </summary>
		public static CriteriaOperator And(IEnumerable<CriteriaOperator> operands) {
			LogicalExpression result = null;
			foreach(CriteriaOperator op in operands ?? Enumerable.Empty<CriteriaOperator>()) {
				if(op != null)
					result = result == null ? op.Expression : new BinaryExpression(BinaryExpressionType.And, result, op.Expression);
			}
			return result == null ? null : From(result);
		}
		/// <summary>
		/// Invalid text gives null instead of an exception.
		/// </summary>
		public static CriteriaOperator TryParse(string criteriaText) {
			try {
				return CriteriaParser.Parse(criteriaText, out OperandValue[] _);
			}
			catch(Exception) {
				return null;
			}
		}
		public override string ToString() {
			return Text(Expression, 0);
		}
		public override bool Equals(object obj) {
			return obj is CriteriaOperator other && other.ToString() == ToString();
		}
		public override int GetHashCode() {
			return ToString().GetHashCode();
		}

		internal static CriteriaOperator From(LogicalExpression e) {
			if(e is Identifier id)
				return IsNull(id.Name) ? new OperandValue(id, null) : (CriteriaOperator)new OperandProperty(id.Name);
			if(e is ValueExpression value)
				return new OperandValue(value, value.Value);
			return new CriteriaNode(e);
		}
		internal static bool IsNull(string name) {
			return string.Equals(name, "null", StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// The node and all nodes below it (function names are not nodes).
		/// </summary>
		internal static IEnumerable<LogicalExpression> Nodes(LogicalExpression e) {
			yield return e;
			IEnumerable<LogicalExpression> children =
				e is BinaryExpression b ? new[] { b.LeftExpression, b.RightExpression } :
				e is UnaryExpression u ? new[] { u.Expression } :
				e is TernaryExpression t ? new[] { t.LeftExpression, t.MiddleExpression, t.RightExpression } :
				e is Function f ? f.Parameters :
				e as IEnumerable<LogicalExpression> ?? Enumerable.Empty<LogicalExpression>();
			foreach(LogicalExpression child in children)
				foreach(LogicalExpression node in Nodes(child))
					yield return node;
		}

		#region Text
		static readonly Dictionary<BinaryExpressionType, string> operators = new Dictionary<BinaryExpressionType, string> {
			{ BinaryExpressionType.Or, "Or" }, { BinaryExpressionType.And, "And" },
			{ BinaryExpressionType.Equal, "=" }, { BinaryExpressionType.NotEqual, "<>" }, { BinaryExpressionType.Lesser, "<" },
			{ BinaryExpressionType.LesserOrEqual, "<=" }, { BinaryExpressionType.Greater, ">" }, { BinaryExpressionType.GreaterOrEqual, ">=" },
			{ BinaryExpressionType.In, "In" }, { BinaryExpressionType.NotIn, "Not In" }, { BinaryExpressionType.Like, "Like" }, { BinaryExpressionType.NotLike, "Not Like" },
			{ BinaryExpressionType.Plus, "+" }, { BinaryExpressionType.Minus, "-" }, { BinaryExpressionType.Times, "*" },
			{ BinaryExpressionType.Div, "/" }, { BinaryExpressionType.Modulo, "%" },
		};
		/// <summary>
		/// Or 1, And 2, comparisons 3, additive 4, multiplicative 5; a child is put in parentheses when
		/// it binds looser than its parent, or as tight but is not an And/Or inside the same And/Or.
		/// </summary>
		static int Precedence(BinaryExpressionType type) {
			switch(type) {
				case BinaryExpressionType.Or: return 1;
				case BinaryExpressionType.And: return 2;
				case BinaryExpressionType.Plus:
				case BinaryExpressionType.Minus: return 4;
				case BinaryExpressionType.Times:
				case BinaryExpressionType.Div:
				case BinaryExpressionType.Modulo: return 5;
				default: return 3;
			}
		}
		static string Text(LogicalExpression e, int parent) {
			switch(e) {
				case Identifier id:
					return IsNull(id.Name) ? "null" : "[" + id.Name + "]";
				case ValueExpression value:
					return Literal(value.Value);
				case BinaryExpression b when operators.ContainsKey(b.Type):
					int p = Precedence(b.Type);
					string text = Text(b.LeftExpression, p) + " " + operators[b.Type] + " " + Text(b.RightExpression, p);
					return p < parent || p == parent && p > 2 ? "(" + text + ")" : text;
				case UnaryExpression u when u.Type == UnaryExpressionType.Not || u.Type == UnaryExpressionType.Negate:
					return (u.Type == UnaryExpressionType.Not ? "Not " : "-") + Text(u.Expression, 9);
				case Function f:
					return f.Identifier.Name + "(" + string.Join(", ", f.Parameters.Select(x => Text(x, 0))) + ")";
				case LogicalExpressionList list:
					return "(" + string.Join(", ", list.Select(x => Text(x, 0))) + ")";
				default:
					return "(" + e.Accept(new SerializationVisitor()) + ")";
			}
		}
		static string Literal(object value) {
			switch(value) {
				case null:
					return "null";
				case string s:
					return "'" + s.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
				case bool b:
					return b ? "true" : "false";
				case double _:
				case float _:
				case decimal _:
					string number = Convert.ToString(value, CultureInfo.InvariantCulture);
					return number.IndexOfAny(new[] { '.', 'E', 'e', 'N', 'I' }) < 0 ? number + ".0" : number;
				case DateTime date:
					return date.ToString("#yyyy/MM/dd HH:mm:ss#", CultureInfo.InvariantCulture);
				case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				default:
					return Literal(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}
		#endregion
	}
	/// <summary>
	/// Any criterion other than a lone property or value.
	/// </summary>
	sealed class CriteriaNode : CriteriaOperator {
		internal CriteriaNode(LogicalExpression expression) : base(expression) {
		}
	}
	/// <summary>
	/// A column reference, [PropertyName]. Equal (and hashed) by name, so it can key a dictionary.
	/// </summary>
	public class OperandProperty : CriteriaOperator {
		public OperandProperty(string propertyName) : base(new Identifier(propertyName ?? string.Empty)) {
			PropertyName = propertyName ?? string.Empty;
		}
		public string PropertyName { get; }
	}
	/// <summary>
	/// A literal of parsed criteria; ToString gives its criteria text ('text', 12, 1.5, true, null,
	/// #2020/01/31 00:00:00#).
	/// </summary>
	public class OperandValue : CriteriaOperator {
		internal OperandValue(LogicalExpression expression, object value) : base(expression) {
			Value = value;
		}
		public object Value { get; }
	}
	/// <summary>
	/// Reads criteria text in NCalc's syntax: [Field] > 1 And [B] = 'x', Or, Not, In (..), Like.
	/// </summary>
	public static class CriteriaParser {
		/// <summary>
		/// Empty or null text gives null (no filter); invalid text throws. The out array holds the
		/// literal values of the criterion in text order.
		/// </summary>
		public static CriteriaOperator Parse(string criteriaText, out OperandValue[] parameters) {
			parameters = new OperandValue[0];
			if(string.IsNullOrWhiteSpace(criteriaText))
				return null;
			LogicalExpression e = LogicalExpressionParser.Parse(criteriaText, new LogicalExpressionParserOptions(), CultureInfo.InvariantCulture, default);
			parameters = CriteriaOperator.Nodes(e).OfType<ValueExpression>().Select(v => new OperandValue(v, v.Value)).ToArray();
			return CriteriaOperator.From(e);
		}
	}
}

namespace DevExpress.XamarinForms.Core.Filtering.Helpers {
	public static class CriteriaColumnAffinityResolver {
		/// <summary>
		/// One entry per column for the operands of a top-level And (a lone criterion is one operand).
		/// Operands on the same column are joined with And. An operand naming no column or several
		/// columns is kept under the key with the empty name, so it survives a per-column merge.
		/// </summary>
		public static IDictionary<OperandProperty, CriteriaOperator> SplitByColumns(CriteriaOperator criteria) {
			var result = new Dictionary<OperandProperty, CriteriaOperator>();
			if(criteria == null)
				return result;
			foreach(LogicalExpression part in AndOperands(criteria.Expression)) {
				List<string> columns = CriteriaOperator.Nodes(part).OfType<Identifier>().Where(i => !CriteriaOperator.IsNull(i.Name)).Select(i => i.Name).Distinct().ToList();
				var key = new OperandProperty(columns.Count == 1 ? columns[0] : string.Empty);
				CriteriaOperator operand = CriteriaOperator.From(part);
				result[key] = result.TryGetValue(key, out CriteriaOperator previous) ? CriteriaOperator.And(new[] { previous, operand }) : operand;
			}
			return result;
		}
		static IEnumerable<LogicalExpression> AndOperands(LogicalExpression e) {
			if(e is BinaryExpression b && b.Type == BinaryExpressionType.And)
				return AndOperands(b.LeftExpression).Concat(AndOperands(b.RightExpression));
			return new[] { e };
		}
	}
	/// <summary>
	/// Gives the value of a named property of the row being evaluated.
	/// </summary>
	public abstract class EvaluatorContextDescriptor {
		public abstract object GetPropertyValue(object source, string propertyName);
	}
	/// <summary>
	/// Evaluates a criterion against rows with NCalc: every [Field] is read through the descriptor;
	/// numbers compare across types, strings compare ordinally. An evaluation that fails throws from Fit
	/// (the grid then leaves its rows unfiltered). The bool is not used.
	/// </summary>
	public class ExpressionEvaluator {
		readonly Expression expression;
		object row;

		public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria, bool b) {
			expression = new Expression(criteria.Expression, ExpressionOptions.AllowNullParameter | ExpressionOptions.OrdinalStringComparer, null, CultureInfo.InvariantCulture);
			expression.EvaluateParameter += (name, e) => {
				e.Result = CriteriaOperator.IsNull(name) ? null : descriptor.GetPropertyValue(row, name);
			};
		}
		public bool Fit(object row) {
			this.row = row;
			return expression.Evaluate() is bool result && result;
		}
	}
}
