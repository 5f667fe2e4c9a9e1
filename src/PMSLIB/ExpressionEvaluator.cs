/*
 * Combines panelist id sets by a criteria expression in two steps. Postfix tokenises the infix
 * text and reorders it into postfix with a shunting-yard pass. Evaluate then reduces those tokens
 * over a stack of id sets. The two steps share only the Precedence table, and a malformed
 * expression throws instead of giving a partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMSLIB
{
    /// <summary>
    /// Evaluates a final criteria expression over sets of panelist ids. Operands are the element
    /// letters; "&amp;&amp;" intersects, "||" unites and "!=" takes the left set less the right one.
    /// </summary>
    public class ExpressionEvaluator
    {
        /// <summary>
        /// "&amp;&amp;" and "!=" bind tighter than "||", so "A||B&amp;&amp;C" means
        /// A||(B&amp;&amp;C). "&amp;&amp;" and "!=" are equal, so they group from the left.
        /// </summary>
        static readonly Dictionary<string, int> Precedence = new Dictionary<string, int> { { "||", 1 }, { "&&", 2 }, { "!=", 2 } };

        /// <summary>
        /// Turns an infix expression such as "(A&amp;&amp;(B||C))" into postfix tokens.
        /// </summary>
        public List<string> Postfix(string expression)
        {
            List<string> output = new List<string>();
            Stack<string> operators = new Stack<string>();
            int index = 0;
            while (index < expression.Length)
            {
                char c = expression[index];
                if (char.IsWhiteSpace(c))
                {
                    index++;
                }
                else if (char.IsLetterOrDigit(c))
                {
                    // An operand is a whole run of letters and digits, so "A1" is one token.
                    int start = index;
                    while (index < expression.Length && char.IsLetterOrDigit(expression[index]))
                    {
                        index++;
                    }
                    output.Add(expression.Substring(start, index - start));
                }
                else if (c == '(')
                {
                    operators.Push("(");
                    index++;
                }
                else if (c == ')')
                {
                    // Moves operators to the output until the matching "(" is found; that "(" is
                    // then dropped.
                    while (operators.Count > 0 && operators.Peek() != "(")
                    {
                        output.Add(operators.Pop());
                    }
                    if (operators.Count == 0)
                    {
                        throw new FormatException("Unbalanced parentheses in " + expression);
                    }
                    operators.Pop();
                    index++;
                }
                else
                {
                    // Every operator is two characters, so a lone "&", "|" or "!", or one at the
                    // end, throws.
                    string op = index + 1 < expression.Length ? expression.Substring(index, 2) : string.Empty;
                    if (!Precedence.ContainsKey(op))
                    {
                        throw new FormatException("Unknown operator at " + index + " in " + expression);
                    }
                    // Operators of equal or higher precedence are popped first, so "A!=B&&C"
                    // becomes A B != C &&.
                    while (operators.Count > 0 && operators.Peek() != "(" && Precedence[operators.Peek()] >= Precedence[op])
                    {
                        output.Add(operators.Pop());
                    }
                    operators.Push(op);
                    index += 2;
                }
            }
            while (operators.Count > 0)
            {
                string op = operators.Pop();
                if (op == "(")
                {
                    throw new FormatException("Unbalanced parentheses in " + expression);
                }
                output.Add(op);
            }
            // For "(A&&(B||C))" the output is A B C || &&.
            return output;
        }

        /// <summary>
        /// Evaluates postfix tokens; each operand names an int[] of ids in values. Returns int[].
        /// </summary>
        public object Evaluate(List<string> tokens, Dictionary<string, object> values)
        {
            Stack<IEnumerable<int>> stack = new Stack<IEnumerable<int>>();
            foreach (string token in tokens)
            {
                if (!Precedence.ContainsKey(token))
                {
                    // Each operand must be a key of values that holds an IEnumerable<int>, such as
                    // an int[]; any other value type fails the cast.
                    if (!values.ContainsKey(token))
                    {
                        throw new KeyNotFoundException("No element " + token + " in the expression's values");
                    }
                    stack.Push((IEnumerable<int>)values[token]);
                    continue;
                }
                if (stack.Count < 2)
                {
                    throw new FormatException("Operator " + token + " lacks an operand");
                }
                // The right operand is on top, so it is popped first; the order matters for "!=".
                IEnumerable<int> right = stack.Pop();
                IEnumerable<int> left = stack.Pop();
                // With A = {1,2,3} and B = {2,4}, "&&" gives {2}, "||" gives {1,2,3,4} and "!="
                // gives {1,3}. All three drop duplicate ids, and the work is deferred until
                // ToArray.
                stack.Push(token == "&&" ? left.Intersect(right) : token == "||" ? left.Union(right) : left.Except(right));
            }
            // An empty token list, or operands left over, leaves something other than one set and
            // throws.
            if (stack.Count != 1)
            {
                throw new FormatException("The expression does not reduce to one set");
            }
            // ToArray runs the deferred set operations once; a lone operand is copied as it is,
            // with its duplicates kept.
            return stack.Pop().ToArray();
        }
    }
}
